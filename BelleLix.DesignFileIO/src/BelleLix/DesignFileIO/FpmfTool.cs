/*
 * Holds the current product's 3D model, 2D drawings and metadata in static state, and writes them
 * to disk. The static constructor creates empty containers and sets up one shared WpfXamlWriter
 * that is given the same NamedObjects dictionary. Save3DXaml and Save2DXaml write Model3D or the
 * "standard" drawing as a UTF-8 XAML file. They then copy each image listed in the writer's
 * Mh3dImageMap into the same folder and write a JSON map from image key to copied file name.
 * SaveJsonData writes Metadata as JSON, and callers fill Model3D and Models2D before saving.
 */
using Cyvivia.Common.XamlWriter;
using BelleLix.ProductModelPackager;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Resources;

namespace BelleLix.DesignFileIO
{
    public static class FpmfTool
    {
        /// <summary>
        /// NamedObjects must be created before SetWpfXamlWriter runs, because that method hands
        /// this same dictionary reference to the writer; in the reverse order the writer would get
        /// null.
        /// </summary>
        static FpmfTool()
        {

            NamedObjects = new Dictionary<string, object>();
            PureMetadata = new PureMetadata();                        

            ImageMap3D = new ImageMapMetadata();
            ImageMap2D = new ImageMapMetadata();
            Metadata = new ProductMetadata();
            Models2D = new Dictionary<string, Drawing>();
            myXamlWriter = new WpfXamlWriter();
            SetWpfXamlWriter();
        }

        /// <summary>
        /// Public field shared by reference with myXamlWriter; assigning a new dictionary here
        /// later leaves the writer holding the old one.
        /// </summary>
        public static Dictionary<String, Object> NamedObjects;
        public static PureMetadata PureMetadata { get; set; }
        public static ImageMapMetadata ImageMap3D { get; set; }
        public static ImageMapMetadata ImageMap2D { get; set; }
        public static ProductMetadata Metadata { get; set; }

        public static Model3DGroup Model3D { get; set; }
        public static Dictionary<String, Drawing> Models2D { get; set; }
        /// <summary>
        /// One writer instance serves both save methods, and each reads its Mh3dImageMap right
        /// after calling Save to find the images to copy.
        /// </summary>
        public static WpfXamlWriter myXamlWriter { get; private set; }

        private static void SetWpfXamlWriter()
        {
            myXamlWriter.NamedObjects = NamedObjects;           
            myXamlWriter.RootObject = "Window";
            myXamlWriter.StartComment = "Exported with Viewer3ds and Ab3d.Reader3ds. See www.wpf-graphics.com for more WPF tools.";
            myXamlWriter.NumberFormatString = "0.000";
            myXamlWriter.UseRelativePath = false;
            myXamlWriter.OriginalFileName = "file.3ds";
            myXamlWriter.XamlNamespace = @"xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""";
        }

        /// <summary>
        /// Overwrites fileName, then puts the copied images and imagemap3d.json in that file's
        /// folder, so a second save into the same folder replaces the earlier JSON map.
        /// </summary>
        public static void Save3DXaml(String fileName)
        {
            var xamlString = myXamlWriter.Save(Model3D);
            var UTF8EncodedString = Encoding.UTF8.GetBytes(xamlString);

            using (Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                stream.Write(UTF8EncodedString, 0, UTF8EncodedString.Length);
            }
            
            {
                //画像ファイルの処理
                var directoryName = Path.GetDirectoryName(fileName);
                // Keyed by source path, so a source shared by several image keys is copied only
                // once and all those keys get the same target name.
                var sourceToTargetMap = new Dictionary<String, String>();
                
                foreach (var sourceImage in myXamlWriter.Mh3dImageMap.Values)
                {
                    if (!sourceToTargetMap.ContainsKey(sourceImage))
                    {
                        // Only the file name is kept; a second source with the same name from
                        // another folder gets a numbered name so it does not overwrite the first.
                        var targetFileName = Path.GetFileName(sourceImage);
                        // For example, with two sources already mapped and a third named wood.png
                        // colliding with one of them, Count is 2 and the copy is written as
                        // 2_wood.png.
                        if (sourceToTargetMap.ContainsValue(targetFileName))
                            targetFileName = sourceToTargetMap.Count + "_" + targetFileName;
                        sourceToTargetMap.Add(sourceImage, targetFileName);

                        // Source values are parsed as URIs and turned into local paths, so each
                        // must be an absolute URI such as a file URI or the Uri constructor
                        // throws.
                        using (var source = File.OpenRead(new Uri(sourceImage).LocalPath))
                        using (Stream target = new FileStream(Path.Combine(directoryName, targetFileName), FileMode.Create, FileAccess.Write))
                        {
                            // The whole image is copied through one buffer sized to the source
                            // length.
                            byte[] inputbuffer = new byte[source.Length];

                            source.Read(inputbuffer, 0, inputbuffer.Length);
                            target.Write(inputbuffer, 0, inputbuffer.Length);
                        }
                    }
                }

                // Cleared first so keys from an earlier save do not remain and Add does not meet a
                // key already present.
                ImageMap3D.ImageMap.Clear();
                foreach (var image in myXamlWriter.Mh3dImageMap.Keys)
                {
                    // This lookup cannot miss, because the loop above added a target name for
                    // every value in Mh3dImageMap.
                    ImageMap3D.ImageMap.Add(image, sourceToTargetMap[myXamlWriter.Mh3dImageMap[image]]);
                }


                var imageMapJsonString = Newtonsoft.Json.JsonConvert.SerializeObject(ImageMap3D);

                var imageMapEncoded = Encoding.UTF8.GetBytes(imageMapJsonString);
                var jsonPath = Path.Combine(directoryName, "imagemap3d.json");
                using (Stream stream = new FileStream(jsonPath, FileMode.Create, FileAccess.Write))
                {
                    stream.Write(imageMapEncoded, 0, imageMapEncoded.Length);
                }
            }

        }

        /// <summary>
        /// Same steps as Save3DXaml, but for the drawing stored under "standard" in Models2D, with
        /// results going to ImageMap2D and imagemap2d.json.
        /// </summary>
        public static void Save2DXaml(String fileName)
        {
            // Throws KeyNotFoundException if Models2D has no "standard" entry.
            var xamlString = myXamlWriter.Save(Models2D["standard"]);
            var UTF8EncodedString = Encoding.UTF8.GetBytes(xamlString);
            
            using (Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                stream.Write(UTF8EncodedString, 0, UTF8EncodedString.Length);
            }

            {
                //画像ファイルの処理
                var directoryName = Path.GetDirectoryName(fileName);
                var sourceToTargetMap = new Dictionary<String, String>();
                
                foreach (var sourceImage in myXamlWriter.Mh3dImageMap.Values)
                {
                    if (!sourceToTargetMap.ContainsKey(sourceImage))
                    {
                        var targetFileName = Path.GetFileName(sourceImage);
                        if (sourceToTargetMap.ContainsValue(targetFileName))
                            targetFileName = sourceToTargetMap.Count + "_" + targetFileName;
                        sourceToTargetMap.Add(sourceImage, targetFileName);

                        using (var source = File.OpenRead(new Uri(sourceImage).LocalPath))
                        using (Stream target = new FileStream(Path.Combine(directoryName, targetFileName), FileMode.Create, FileAccess.Write))
                        {
                            byte[] inputbuffer = new byte[source.Length];

                            source.Read(inputbuffer, 0, inputbuffer.Length);
                            target.Write(inputbuffer, 0, inputbuffer.Length);
                        }
                    }
                }

                ImageMap2D.ImageMap.Clear();
                foreach (var image in myXamlWriter.Mh3dImageMap.Keys)
                {
                    ImageMap2D.ImageMap.Add(image, sourceToTargetMap[myXamlWriter.Mh3dImageMap[image]]);
                }


                var imageMapJsonString = Newtonsoft.Json.JsonConvert.SerializeObject(ImageMap2D);

                var imageMapEncoded = Encoding.UTF8.GetBytes(imageMapJsonString);
                var jsonPath = Path.Combine(directoryName, "imagemap2d.json");
                using (Stream stream = new FileStream(jsonPath, FileMode.Create, FileAccess.Write))
                {
                    stream.Write(imageMapEncoded, 0, imageMapEncoded.Length);
                }
            }

        }



        /// <summary>
        /// Serializes Metadata with Newtonsoft's default settings and overwrites fileName with the
        /// UTF-8 bytes.
        /// </summary>
        public static void SaveJsonData(String fileName)
        {
            var jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(Metadata);
            //これがjson
            var UTF8EncodedString = Encoding.UTF8.GetBytes(jsonString);

            using (Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                stream.Write(UTF8EncodedString, 0, UTF8EncodedString.Length);
            }
        }
    }
}
