namespace BelleLix.HomePopup.LocalResources {
    /// <summary>
    ///   A strongly-typed resource class for the strings of WallDrawingPopup.resx.
    /// </summary>
    public class WallDrawingPopup {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal WallDrawingPopup() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("BelleLix.HomePopup.LocalResources.WallDrawingPopup", typeof(WallDrawingPopup).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture { get; set; }
        
        public static string PopupInternalError {
            get {
                return ResourceManager.GetString("PopupInternalError", Culture);
            }
        }
    }
}
