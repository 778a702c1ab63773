namespace BelleLix.HomePopup.Properties {
    /// <summary>
    ///   A strongly-typed resource class for the strings of HomePopup.resx.
    /// </summary>
    public class HomePopup {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal HomePopup() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("BelleLix.HomePopup.Properties.HomePopup", typeof(HomePopup).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture { get; set; }
        
        /// <summary>
        ///   The range error; {0} = min, {1} = max, {2} = unit.
        /// </summary>
        public static string DataErrorFormatString {
            get {
                return ResourceManager.GetString("DataErrorFormatString", Culture);
            }
        }
        
        public static string InvalidFormat {
            get {
                return ResourceManager.GetString("InvalidFormat", Culture);
            }
        }
    }
}
