namespace Alrato.Ff.Reports.Properties
{
    using System.CodeDom.Compiler;
    using System.Resources;
    using System.Globalization;
    using System.ComponentModel;
    using System.Diagnostics;
    
    
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [DebuggerNonUserCode()]
    internal class Resources
    {
        
        private static ResourceManager resourceMan;
        
        private static CultureInfo resourceCulture;
        
        internal Resources()
        {
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager temp = new ResourceManager("Alrato.Ff.Reports.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        
        internal static string HeaderTemplatesFolderName
        {
            get
            {
                return ResourceManager.GetString("HeaderTemplatesFolderName", resourceCulture);
            }
        }
        
        internal static string StylesFolderName
        {
            get
            {
                return ResourceManager.GetString("StylesFolderName", resourceCulture);
            }
        }
        
        internal static string TemplatesFolderName
        {
            get
            {
                return ResourceManager.GetString("TemplatesFolderName", resourceCulture);
            }
        }
    }
}
