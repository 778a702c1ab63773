namespace BelleLix.LocResources {
    /// <summary>
    ///   The strings of FloorplanImportWizard.resx; written as ResGen would (/str), one line a string.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class FloorplanImportWizard {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal FloorplanImportWizard() {
        }
        public static global::System.Resources.ResourceManager ResourceManager {
            get { return resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("BelleLix.LocResources.FloorplanImportWizard", typeof(FloorplanImportWizard).Assembly)); }
        }
        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        public static string LengthUnit { get { return ResourceManager.GetString("LengthUnit", resourceCulture); } }
    }
}
