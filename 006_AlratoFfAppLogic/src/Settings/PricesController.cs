/*
 * Connects a prices view to the shared controller base and exposes it through a View property
 * typed as IPricesView. It adds no behavior of its own.
 */
namespace Alrato.Ff.App.Logic.Settings
{
    using DataObjects.NET.Remoting.Client.ActionModels;		
    using static DataObjects.NET.Session;

    using Entities=Core.Entities;

	/// <summary>
	/// Summary description for PricesController.
	/// </summary>
	public class PricesController : ControlControllerBase
	{
		public PricesController(IPricesView view)
			: base(view)
		{
		}

		public IPricesView View
		{
			get
			{
				return (IPricesView)base.View;
			}
		}
    }
}
