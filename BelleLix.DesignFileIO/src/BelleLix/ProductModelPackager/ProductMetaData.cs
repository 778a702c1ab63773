/*
 * Defines two more metadata shapes that are written as JSON. ImageMapMetadata wraps a single
 * string-to-string dictionary, which FpmfTool fills with image keys and copied file names and
 * writes as imagemap3d.json or imagemap2d.json. PureMetadata carries the same product fields as
 * ProductMetadata but has no Version and no ImageMap.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using Newtonsoft.Json;
using BelleLix.DesignFileIO;
using ICSharpCode.SharpZipLib.Zip;

namespace BelleLix.ProductModelPackager
{
    public class ImageMapMetadata
    {
        public ImageMapMetadata()
        {
            // FpmfTool calls Clear and Add on this dictionary when saving, so it must not be set
            // to null.
            ImageMap = new Dictionary<string, string>();
        }
        public Dictionary<string, string> ImageMap { get; set; }

    }

    /// <summary>
    /// Has no constructor, so FlatModels and all the strings start as null and the Vector3D snaps
    /// start as zero vectors.
    /// </summary>
    public class PureMetadata
    {
        public Int32 ProductId { get; set; }
        public String ProductType { get; set; }
        public String Description { get; set; }
        public String Copyright { get; set; }

        public String FileName { get; set; }

        /// <summary>
        /// 壁紙や床材など、モデルとして表示できない製品であればtrue。
        /// </summary>
        [JsonProperty(Required = Required.Default)]
        public Boolean IsMaterial { get; set; }

        //　ここから、条件付きプロパティ

        /// <summary>
        /// コンテナ内部へ格納できればtrue。
        /// </summary>
        public Boolean IsContainer { get; set; }

        /// <summary>
        /// 左右反転できればtrue （モデル）
        /// </summary>
        [JsonProperty(Required = Required.Default)]
        public Boolean PermitMirror { get; set; }

        /// <summary>
        /// ドア、窓、入口など透明な穴を開けられるのであればtrue
        /// </summary>
        [JsonProperty(Required = Required.Default)]
        public Boolean IsWindow { get; set; }

        /// <summary>
        /// 床に対して垂直な製品の場合、垂直方向の位置情報。通常は半分の高さ。
        /// </summary>
        public Double PlaneZ { get; set; }

        /// <summary>
        /// 壁際にスナップさせる場合、製品の壁に接する方向の向き
        /// </summary>
        public Vector3D WallSnap { get; set; }

        /// <summary>
        /// 床際にスナップさせる場合、製品の床に接する方向の向き
        /// </summary>
        public Vector3D FloorSnap { get; set; }

        /// <summary>
        /// Required.Default lets this dictionary be missing from the JSON when it is read back.
        /// </summary>
        [JsonProperty(Required = Required.Default)]
        public Dictionary<String, FlatModel> FlatModels { get; set; }

        public Double XScaling { get; set; }
        public Double YScaling { get; set; }
        public Double ZScaling { get; set; }

        [JsonProperty(Required = Required.Default)]
        public String ProductClass { get; set; }

        [JsonProperty(Required = Required.Default)]
        public String ModelScript { get; set; }
    }

}
