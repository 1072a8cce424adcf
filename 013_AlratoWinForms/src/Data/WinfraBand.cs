using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using Infragistics.Win.UltraWinDataSource;

namespace Alrato.WinForms.Data
{
    class WinfraBandDesigner : ComponentDesigner
    {
        private DesignerVerbCollection actions;

        public override DesignerVerbCollection Verbs
        {
            get
            {
                // Verb list is built once and reused for every request from the designer.
                if (actions == null)
                {
                    actions = new DesignerVerbCollection();
                    actions.Add(new DesignerVerb("Rebuild structure", GenerateStructure));
                }
                return actions;
            }
        }

        private void GenerateStructure(object sender, EventArgs e)
        {
            var band = Component as WinfraBand;

            if (band != null)
            {
                // Rebuild runs on the whole data source, not just this band.
                band.DataSource.Rebuild();
            }
        }
    }

    [Designer(typeof(WinfraBandDesigner))]
    public class WinfraBand : Component
    {
        private Type objectType;

        /// <summary>
        /// Bands used internally to implement the caching
        /// </summary>
        internal Dictionary<long, List<long>> cachedIdLists = new Dictionary<long, List<long>>();

        public WinfraBand(WinfraDataSource dataSource)
        {
            DataSource = dataSource;
        }

        /// <summary>
        /// Gets the underlying Infragistics band
        /// </summary>
        public UltraDataBand UltraDataBand { get; set; }

        /// <summary>
        /// Gets or sets the data source
        /// </summary>
        public WinfraDataSource DataSource { get; set; }

        /// <summary>
        /// Gets or sets the Object type that the band is linked to
        /// </summary>
        public virtual Type ObjectType
        {
            get { return objectType; }
            set { objectType = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string ObjectTypeName
        {
            // An unset type serializes as an empty string, which the setter maps back to null.
            get { return objectType == null ? "" : objectType.FullName; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    objectType = null;
                    return;
                }
                
                // Type.GetType without an assembly name only finds types in the calling assembly
                // or mscorlib, so the loaded assemblies are searched next; a failed lookup throws
                // rather than leaving the old type.
                Type t = Type.GetType(value);
                if (t == null)
                {
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        t = assembly.GetType(value);
                        if (t != null)
                            break;
                    }
                }
                if (t != null)
                {
                    objectType = t;
                }
                else
                {
                    throw new ArgumentException(string.Format("The type {0} could not be found", value));
                }
            }
        }

        /// <summary>
        /// Get or sets the field to join parent-child with
        /// </summary>
        public virtual string ParentField { get; set; }

        private readonly List<WinfraBand> childBands = new List<WinfraBand>();
        /// <summary>
        /// Content serialization makes the designer write out each child band instead of replacing
        /// the list.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<WinfraBand> ChildBands
        {
            get { return childBands; }
        }

        [Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design",
               typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<string> Fields
        {
            get { return fields; }
            set { fields = value; }
        }

        [DefaultValue(false)]
        public bool AllFields { get; set; }

        private List<string> fields = new List<string>();
    }
}
