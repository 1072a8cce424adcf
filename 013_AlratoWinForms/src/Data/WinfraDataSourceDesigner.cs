/*
 * Designer that adds a "Rebuild structure" verb, which calls Rebuild on the designed component
 * when it is a WinfraDataSource; the verb collection is built on first access and reused.
 */
using System;
using System.ComponentModel.Design;

namespace Alrato.WinForms.Data
{
	internal class WinfraDataSourceDesigner : ComponentDesigner
	{
		private DesignerVerbCollection actions;

		public override DesignerVerbCollection Verbs
		{
			get
			{
				if (actions==null)
				{
					actions = new DesignerVerbCollection();
					actions.Add(new DesignerVerb("Rebuild structure", GenerateStructure));
				}
				return actions;
			}
		}

		private void GenerateStructure(object sender, EventArgs e)
		{
			var ds = Component as WinfraDataSource;

			if (ds != null)
				ds.Rebuild();
		}
	}
}
