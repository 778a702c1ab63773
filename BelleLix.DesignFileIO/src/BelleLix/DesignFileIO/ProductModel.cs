/*
 * Packs a 3D model, an optional 2D drawing and their images into a zip archive, and reads such an
 * archive back into WPF objects. Save writes the 3D model to XAML first and the 2D drawing second;
 * each write adds image paths to the writer's Mh3dImageMap, and each newly seen image file is
 * stored in the zip under a unique name. Metadata.ImageMap then records which zip entry belongs to
 * each name in that map. Load reads every entry before binding any image, so entry order doesn't
 * matter, and only XAML whose types and members pass the whitelist below is turned into objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

using Cyvivia.Common.XamlWriter;

using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using System.Windows.Media.Media3D;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

using System.Windows.Media;
namespace BelleLix.DesignFileIO
{
    public class ProductModel
    {
	    /// <summary>
	    /// Handed to the XAML writer on each Save, so the writer and this model work on the same
	    /// dictionary.
	    /// </summary>
	    public Dictionary<string, object> NamedObjects;

	    public ProductMetadata Metadata { get; set; }
        public Model3DGroup Model3D { get; set; }
        public Dictionary<string,Drawing> Models2D { get; set; }
        /// <summary>
        /// Copied into the archive as model_image.png, from its start, when Models2D has no
        /// "standard" drawing.
        /// </summary>
        public Stream Decal2DStream { get; set; }
        /// <summary>
        /// Created empty so Load can initialize this same instance from model_image.png.
        /// </summary>
        public BitmapImage Decal2D { get; set; }
        /// <summary>
        /// Folder that 2D image paths are resolved against during Save.
        /// </summary>
        public string Path2DFile { get; set; }
        /// <summary>
        /// Set only by Load.
        /// </summary>
        public Light Light { get; set; }

        public ProductModel()
        {
	        NamedObjects = new Dictionary<string, object>();
            Metadata = new ProductMetadata();
            Models2D = new Dictionary<string, Drawing>();
            Decal2D = new BitmapImage();
        }
        public void Save(Stream output)
        {
            WpfXamlWriter mpWriter = new WpfXamlWriter();
	        mpWriter.NamedObjects = NamedObjects;
            // Load casts the parsed XAML to Window, so the root written here has to stay Window.
            mpWriter.RootObject = "Window";
	        mpWriter.StartComment = "Exported with Viewer3ds and Ab3d.Reader3ds. See www.wpf-graphics.com for more WPF tools.";
			mpWriter.NumberFormatString = "0.000"; // Defines that when double numbers are written they will written with maximum 3 decimal numbers (this prevents very long lines when doubles are written)
	        mpWriter.UseRelativePath = false;
            mpWriter.OriginalFileName = "file.3ds";
            // The standard WPF XAML namespaces, which let the reader map element names to WPF
            // types.
            mpWriter.XamlNamespace = "xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"";
			// Save it to Zip OutputStream
            ZipOutputStream zipStream = new ZipOutputStream(output);
            // Deflate level, from 0 (store only) to 9 (smallest).
            zipStream.SetLevel(6);

            // Writing the 3D model fills Mh3dImageMap with the image paths it uses; its values are
            // URIs and its keys are the names that Load later passes to FindName.
            string designXaml = mpWriter.Save(Model3D);
            // Maps each source path to its zip entry name; both packing loops share it, so an
            // image used by the 3D and the 2D model is stored once.
            Dictionary<string, string> imageMap = new Dictionary<string, string>();
            
            foreach (var path in mpWriter.Mh3dImageMap.Values)
            {
                if (!imageMap.ContainsKey(path))
                {
                    // A second file with the same name gets the current count as prefix, e.g. a
                    // second wood.png from another folder, with one entry already packed, becomes
                    // 1_wood.png.
                    var key = Path.GetFileName(path);
                    if (imageMap.ContainsValue(key))
                        key = imageMap.Count + "_" + key;
                    imageMap.Add(path, key);

                    // 3D image paths are full URIs, opened by their local path.
                    Uri path_uri = new Uri(path);
                    var fs = File.OpenRead(path_uri.LocalPath);
                    byte[] buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, buffer.Length);
                    var entry = new ZipEntry(key);
                    // The size goes into the entry header; Load sizes its read buffer from it.
                    entry.Size = fs.Length;
                    fs.Close();
                    zipStream.PutNextEntry(entry);
                    zipStream.Write(buffer, 0, buffer.Length);
                }
            }
            // The standard 2D drawing is written here, so its images join Mh3dImageMap before the
            // loop below packs them.
            string _2dString = Models2D.ContainsKey("standard") ? mpWriter.Save(Models2D["standard"]) : null;
            // Walks the whole map again; paths packed in the first loop are skipped by the
            // ContainsKey check.
            foreach (var path in mpWriter.Mh3dImageMap.Values)
            {
                if (!imageMap.ContainsKey(path))
                {
                    var key = Path.GetFileName(path);
                    if (imageMap.ContainsValue(key))
                        key = imageMap.Count + "_" + key;
                    imageMap.Add(path, key);

                    Uri path_uri = new Uri(path);
                    // Leading slashes are trimmed because Path.Combine returns a rooted second
                    // part unchanged, which would ignore Path2DFile.
                    string filePath = path_uri.LocalPath.TrimStart('/', '\\');
                    filePath = Path.Combine(Path2DFile, filePath);
                    var fs = File.OpenRead(filePath);
                    byte[] buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, buffer.Length);
                    var entry = new ZipEntry(key);
                    entry.Size = fs.Length;
                    fs.Close();
                    zipStream.PutNextEntry(entry);
                    zipStream.Write(buffer, 0, buffer.Length);
                }
            }
            // Rebuilt on every save as name to zip entry name, e.g. a name whose path ends in
            // wood.png maps to "wood.png".
            Metadata.ImageMap.Clear();
            foreach (var path in mpWriter.Mh3dImageMap.Keys)
            {
                Metadata.ImageMap.Add(path, imageMap[mpWriter.Mh3dImageMap[path]]);
            }
            var metaString = Newtonsoft.Json.JsonConvert.SerializeObject(Metadata);
            {
                var metaBuffer = Encoding.UTF8.GetBytes(metaString);
                // write model metadata
                var entry = new ZipEntry("metadata.json");
                entry.Size = metaBuffer.Length;
                zipStream.PutNextEntry(entry);
                zipStream.Write(metaBuffer, 0, metaBuffer.Length);
            }

            {


                // write 3d model data
                var xamlBuffer = Encoding.UTF8.GetBytes(designXaml);
                {
                    var entry = new ZipEntry("3d_model.xaml");
                    entry.Size = xamlBuffer.Length;
                    zipStream.PutNextEntry(entry);
                    zipStream.Write(xamlBuffer, 0, xamlBuffer.Length);
                }

                // write 2d thumbnail data
                if (!Models2D.ContainsKey("standard"))
                {
                    // Rewinds so the full image is copied even if the stream was read before.
                    Decal2DStream.Seek(0, SeekOrigin.Begin);
                    var entry = new ZipEntry("model_image.png");
                    zipStream.PutNextEntry(entry);

                    // No size is set for this entry; the stream is copied in 1024-byte chunks
                    // until Read returns 0.
                    var buffer = new byte[1024];
                    var count = 0;
                    while ((count = Decal2DStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        zipStream.Write(buffer, 0, count);
                    }
                }
                else
                {
                    xamlBuffer = Encoding.UTF8.GetBytes(_2dString);
                    var entry = new ZipEntry("2d_model.xaml");
                    entry.Size = xamlBuffer.Length;
                    zipStream.PutNextEntry(entry);
                    zipStream.Write(xamlBuffer, 0, xamlBuffer.Length);
                }
                // Finish writes the zip's central directory, without which the archive can't be
                // read.
                zipStream.Finish();
                zipStream.Close();
            }
        }
        /// <summary>
        /// Each entry is dispatched by file name; images are attached to brushes only after the
        /// loop, once both windows and every image are loaded.
        /// </summary>
        public void Load(Stream input)
        {
            
            // Images from the archive, keyed by entry file name, which is the value side of
            // Metadata.ImageMap.
            var imageDict = new Dictionary<string, BitmapImage>();


            // Cleared so a value from an earlier load doesn't remain; only a metadata.json entry
            // sets it again.
            Metadata = null;

            Window _3dWindow = null, _2dWindow = null;

            using (ZipInputStream s = new ZipInputStream(input))
            {
                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    // Folders are stripped, so entries are matched by file name alone.
                    var fileName = Path.GetFileName(theEntry.Name);
                    var buffer = new byte[theEntry.Size];
                    // ReadFully fills the whole buffer sized from the entry's recorded size.
                    StreamUtils.ReadFully(s, buffer);
                    switch (fileName)
                    {
                        case "metadata.json":
                            var metastring = Encoding.UTF8.GetString(buffer);
                            // Unknown JSON members are ignored instead of failing the load.
                            Metadata = JsonConvert.DeserializeObject<ProductMetadata>(metastring, new JsonSerializerSettings() { MissingMemberHandling = MissingMemberHandling.Ignore });
                            break;
                        case "3d_model.xaml":
                            var _3dXamlString = Encoding.UTF8.GetString(buffer);
                            _3dWindow = ParseModelXaml(_3dXamlString) as Window;
                            break;
                        case "2d_model.xaml":
                            var _2dXamlString = Encoding.UTF8.GetString(buffer);
                            _2dWindow = ParseModelXaml(_2dXamlString) as Window;
                            break;
                        case "model_image.png":
                            {
                                Decal2D.BeginInit();
                                Decal2D.StreamSource = new MemoryStream(buffer);
                                Decal2D.EndInit();
                            }
                            break;
                        // Every other entry is tried as a bitmap; entries that don't decode are
                        // skipped and leave imageDict unchanged.
                        default:

                            try
                            {
                                var image = new BitmapImage();
                                image.BeginInit();
                                image.StreamSource = new MemoryStream(buffer);
                                image.EndInit();
                                imageDict.Add(fileName, image);
                            }
                            catch (Exception)
                            {
                            }
                            

                            break;
                    }
                }
            }
            // Each name is looked up in the 3D window's names first, then in the 2D window's; a
            // name found in neither is skipped.
            foreach (var name in Metadata.ImageMap.Keys)
            {
                ImageBrush brush =null;
                if (_3dWindow != null)
                {
                    brush = _3dWindow.FindName(name) as ImageBrush;
                }
                if (brush == null && _2dWindow != null)
                {
                    brush = _2dWindow.FindName(name) as ImageBrush;
                }
                if (brush != null)
                {
                    brush.ImageSource = imageDict[Metadata.ImageMap[name]];
                }
            }
            if (_3dWindow != null)
            {
                // Null if the window content isn't a Model3DGroup.
                Model3D = _3dWindow.Content as Model3DGroup;
                // Null when the 3D XAML has no light under this name.
                Light = _3dWindow.FindName("fuwo_light") as Light;
            }

            if (_2dWindow != null)
            {
                // Set only when the archive had 2d_model.xaml; otherwise the existing entry stays.
                Models2D["standard"] = _2dWindow.Content as Drawing;
            }
            
        }

        /// <summary>
        /// A product file may come from outside, so its XAML is read only when every object in it
        /// is of a kind the XAML writer puts in a product model: the Window root, media, 3D and
        /// imaging types, shapes, and the panels, text and images a visual brush holds. Any other
        /// type, or a member that could name one, stops the load before an object is created.
        /// </summary>
        static object ParseModelXaml(string xaml)
        {
            // The WPF schema context resolves types the same way XamlReader.Load does, so the
            // types checked here are the types that get created.
            var schemaContext = XamlReader.GetWpfSchemaContext();
            // Nodes are buffered, so no object is built until the whole document has passed the
            // checks.
            var nodes = new System.Xaml.XamlNodeList(schemaContext);
            using (var reader = new System.Xaml.XamlXmlReader(new StringReader(xaml), schemaContext))
            {
                while (reader.Read())
                {
                    // Checked at each StartObject, before WriteNode copies the node into the list.
                    if (reader.NodeType == System.Xaml.XamlNodeType.StartObject && !IsModelType(reader.Type.UnderlyingType))
                        throw new XamlParseException("Type not allowed in a product model: " + reader.Type.Name);
                    if (reader.NodeType == System.Xaml.XamlNodeType.StartMember && !IsModelMember(reader.Member))
                        throw new XamlParseException("Member not allowed in a product model: " + reader.Member.Name);
                    nodes.Writer.WriteNode(reader);
                }
            }
            // The writer must be closed before the node list can be read back.
            nodes.Writer.Close();
            return XamlReader.Load(nodes.GetReader());
        }

        /// <summary>
        /// Of the XAML language's own members only x:Name, x:Key, xml:base and the reader's content
        /// members pass, so no x:FactoryMethod, x:Arguments or x:TypeArguments can name another
        /// type; an attached property must belong to a model type, as Canvas.Left does.
        /// </summary>
        static bool IsModelMember(System.Xaml.XamlMember member)
        {
            if (member.IsDirective)
                return member == System.Xaml.XamlLanguage.Name || member == System.Xaml.XamlLanguage.Key ||
                    member == System.Xaml.XamlLanguage.Items || member == System.Xaml.XamlLanguage.Initialization ||
                    member == System.Xaml.XamlLanguage.Base;
            // Ordinary members belong to a type already checked at its StartObject; an attached
            // member must be declared by a model type, so Canvas.Left passes while Grid.Row is
            // rejected.
            return !member.IsAttachable || IsModelType(member.DeclaringType.UnderlyingType);
        }

        /// <summary>
        /// A type passes by exact match or by namespace: GeometryModel3D in
        /// System.Windows.Media.Media3D passes by the prefix, whose trailing dot rules out other
        /// namespaces that merely start with the same letters, while Button is rejected; a type
        /// with no namespace is compared as an empty string.
        /// </summary>
        static bool IsModelType(Type type)
        {
            return type != null && (type == typeof(Window) ||
                type.Namespace == "System.Windows.Media" || (type.Namespace ?? "").StartsWith("System.Windows.Media.") ||
                type.Namespace == "System.Windows.Shapes" ||
                type == typeof(System.Windows.Controls.Viewbox) || type == typeof(System.Windows.Controls.Canvas) ||
                type == typeof(System.Windows.Controls.Viewport3D) || type == typeof(System.Windows.Controls.TextBlock) ||
                type == typeof(System.Windows.Controls.Image));
        }
    }
}
