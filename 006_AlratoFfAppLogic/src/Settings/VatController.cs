/*
 * Connects an IVatView to the shared controller base and exposes it through a typed View property.
 * It has no further logic.
 */
namespace Alrato.Ff.App.Logic.Settings
{
    using DataObjects.NET.Remoting.Client.ActionModels;
    using static DataObjects.NET.Session;

    using Alrato.Data.Entities;
    using Entities = Core.Entities;
    
    /// <summary>
	/// Summary description for VatController.
	/// </summary>
	public class VatController : ControlControllerBase
	{
		public VatController(IVatView view)
			: base(view)
		{
		}

		public IVatView View
		{
			get
			{
				return (IVatView)base.View;
			}
		}
	}
}
