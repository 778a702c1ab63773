namespace BelleLix.HomePopup.LocalResources {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class WallPopup {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal WallPopup() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BelleLix.HomePopup.LocalResources.WallPopup", typeof(WallPopup).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての resource lookup に対し、
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   "このレイヤーから部屋を検索" に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BindNeighborRooms {
            get {
                return ResourceManager.GetString("BindNeighborRooms", resourceCulture);
            }
        }

        /// <summary>
        ///   {0} に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CopyWall {
            get {
                return ResourceManager.GetString("CopyWall", resourceCulture);
            }
        }

        /// <summary>
        ///   寸法線の側 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ExtensionSide {
            get {
                return ResourceManager.GetString("ExtensionSide", resourceCulture);
            }
        }

        /// <summary>
        ///   外周線・寸法線から離れている場合はクリックして向きを変更 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ExtensionSideTip {
            get {
                return ResourceManager.GetString("ExtensionSideTip", resourceCulture);
            }
        }

        /// <summary>
        ///   {0} を削除 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string RemoveWall {
            get {
                return ResourceManager.GetString("RemoveWall", resourceCulture);
            }
        }

        /// <summary>
        ///   {0} を分割 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string SplitWall {
            get {
                return ResourceManager.GetString("SplitWall", resourceCulture);
            }
        }

        /// <summary>
        ///   {0}個に分割 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string SplitWallComment {
            get {
                return ResourceManager.GetString("SplitWallComment", resourceCulture);
            }
        }

        /// <summary>
        ///   {0}m {1}cm {2}mm に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string WallComment {
            get {
                return ResourceManager.GetString("WallComment", resourceCulture);
            }
        }

        /// <summary>
        ///   高さ に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string WallHeight {
            get {
                return ResourceManager.GetString("WallHeight", resourceCulture);
            }
        }

        /// <summary>
        ///   長さ に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string WallLength {
            get {
                return ResourceManager.GetString("WallLength", resourceCulture);
            }
        }

        /// <summary>
        ///   厚み に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string WallThickness {
            get {
                return ResourceManager.GetString("WallThickness", resourceCulture);
            }
        }
    }
}
