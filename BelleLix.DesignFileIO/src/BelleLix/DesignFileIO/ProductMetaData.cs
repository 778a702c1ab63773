/*
 * Defines the product metadata types that are written as JSON with Newtonsoft.Json. FlatModel
 * pairs a name and size with a WPF Drawing. ProductMetadata holds the product's identity,
 * placement flags, wall and floor snap directions, per-axis scaling, its flat models and an image
 * map. Only ImageMap is created in the constructor, so FlatModels and the string properties stay
 * null until they are assigned.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace BelleLix.DesignFileIO
{
    /// <summary>
    /// 3Dと2Dのモデルデータです。 
    /// </summary>
    public struct FlatModel
    {
        /// <summary>
        /// FlatModel is a struct, so assigning it copies Name and Size, while Model still refers to
        /// the same Drawing object.
        /// </summary>
        public string Name { get; set; }
        public Size Size { get; set; }
        public Drawing Model { get; set; }
    }

    /// <summary>
    /// FPMフォーマット用のメタデータです。
    /// </summary>
    public class ProductMetadata
    {
        public ProductMetadata()
        {
            // ImageMap exists from construction so entries can be added at once; FlatModels has no
            // such setup and is null until assigned.
            ImageMap = new Dictionary<string, string>();
        }
        /// <summary>
        /// Required.Default lets this property be missing from the JSON when it is read back.
        /// </summary>
        [JsonProperty(Required = Required.Default)]
        public Int32 Version { get; set; }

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
        /// Keys name each flat model; when left null it is serialized as null.
        /// </summary>
        [JsonProperty(Required = Required.Default)]
        public Dictionary<String, FlatModel> FlatModels { get; set; }

        public Dictionary<String, String> ImageMap { get; set; }

        public Double XScaling { get; set; }
        public Double YScaling { get; set; }
        public Double ZScaling { get; set; }

        [JsonProperty(Required = Required.Default)]
        public String ProductClass { get; set; }

        [JsonProperty(Required = Required.Default)]
        public String ModelScript { get; set; }
    }
}
