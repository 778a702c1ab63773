/*
 * Turns a WPF object tree into indented XAML text. Save switches the thread to the invariant
 * culture, turns NamedObjects into an object-to-name lookup, and writes an optional comment and an
 * optional wrapper element. It then hands the object to WriteObjectWithKey, which recurses through
 * WriteChildren for nested objects and collections. Images are written by RenderImage with a
 * resolved path. Path and GeometryDrawing geometry is written as compact attribute text through
 * non-public ConvertToString methods found by reflection. The writer shares _indent, which is
 * changed in matched increase/decrease pairs, and caches content property names, name-attribute
 * choices and reflected methods across calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup.Primitives;
using System.Windows;
using System.Text;
using System.Threading;
using System.Globalization;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Media.Media3D;
using System.Windows.Media.Imaging;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using Cyvivia.Common.XamlWriter;

namespace Cyvivia.Common.XamlWriter
{
    public class WpfXamlWriter : IXamlWriter
    {
        /// <summary>
        /// Called by RenderImage with the image's BitmapSource to get the UriSource text. While it
        /// is null, or when it returns null or "", Image objects produce no output at all.
        /// </summary>
        CommonXamlWriter.ResolveImagePathDelegate _resolveImagePath;
        /// <summary>
        /// Caller-supplied map from name to object. Save inverts it into _namedObjectValues so
        /// names can be looked up while writing.
        /// </summary>
        Dictionary<string, object> _namedObjects;
        /// <summary>
        /// Namespace declaration text, appended as is to the root element or to the wrapper
        /// element.
        /// </summary>
        string _xamlNamespace;
        /// <summary>
        /// When not empty, Save wraps the output in an element of this name, and the object itself
        /// is written without the namespace.
        /// </summary>
        string _rootObject;
        string _startComment;
        int _indentStep;
        /// <summary>
        /// Current indentation in spaces. WriteObjectWithKey and RenderImage raise and lower it by
        /// IndentStep in matched pairs.
        /// </summary>
        int _indent;

        string _numberFormatString;
        /// <summary>
        /// Composite form of _numberFormatString. For "0.000" it is "{0:0.000}". It is kept in step
        /// only through the NumberFormatString setter.
        /// </summary>
        string _fullNumberFormatString;

        /// <summary>
        /// The following four fields cache the non-public ConvertToString(format, provider)
        /// methods. Each is looked up by reflection the first time it is needed and reused
        /// afterwards.
        /// </summary>
        MethodInfo _pathGeometryConvertToStringMethod;
        MethodInfo _streamGeometryConvertToStringMethod;
        MethodInfo _pointCollectionConvertToStringMethod;
        MethodInfo _point3dCollectionConvertToStringMethod;

        /// <summary>
        /// Reverse of NamedObjects, keyed by object. It is rebuilt on every Save and is null when
        /// NamedObjects is null.
        /// </summary>
        Dictionary<object, string> _namedObjectValues;

        public bool UseRelativePath;
        public string OriginalFileName;

        public CommonXamlWriter.ResolveImagePathDelegate ResolveImagePath 
        { 
            get { return _resolveImagePath; }
            set { _resolveImagePath = value; }
        }

        /// <summary>
        /// Content property name per type, filled on first use. "" means the type has none, which
        /// still counts as a cache hit.
        /// </summary>
        Dictionary<Type, string> contentProperties = new Dictionary<Type, string>();

        public Dictionary<string, object> NamedObjects
        {
            get { return _namedObjects; }
            set { _namedObjects = value; }
        }

        public string XamlNamespace
        {
            get { return _xamlNamespace; }
            set { _xamlNamespace = value; }
        }

        public string RootObject
        {
            get { return _rootObject; }
            set { _rootObject = value; }
        }

        public string StartComment 
        { 
            get { return _startComment; }
            set { _startComment = value; }
        }

        public int IndentStep
        {
            get { return _indentStep; }
            set { _indentStep = value; }
        }

        public string NumberFormatString 
        { 
            get { return _numberFormatString; }
            set 
            { 
                _numberFormatString = value;
                // Both formats are set here. For example, "0.00" also gives "{0:0.00}". Assigning
                // the field directly would leave the composite string stale.
                _fullNumberFormatString = "{0:" + _numberFormatString + "}";
            }
        }

        /// <summary>
        /// Receives a generated name for each BitmapSource-valued property along with the bitmap's
        /// text. Names come from the map's current count, so entries accumulate across Save calls
        /// on the same instance.
        /// </summary>
        public Dictionary<string, string> Mh3dImageMap { get; set; }

        /// <summary>
        /// Defaults: the WPF namespaces on the root, no wrapper, no comment, an indent step of 4
        /// and three decimals. The format goes through the property so that the composite format is
        /// built too.
        /// </summary>
        public WpfXamlWriter()
        {
            Mh3dImageMap = new Dictionary<string, string>();

            _namedObjects = new Dictionary<string, object>();
            _xamlNamespace = "xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"";
            _rootObject = "";
            _startComment = "";
            _indentStep = 4;
            _indent = 0;
            NumberFormatString = "0.000";
        }

        /// <summary>
        /// Static, shared by all instances. True writes Name="..." and false writes x:Name="...".
        /// Types not listed are added on first use by WriteObjectWithKey.
        /// </summary>
        static Dictionary<Type, bool> _typesWithNameProperty = new Dictionary<Type, bool>();

        static WpfXamlWriter()
        {
            _typesWithNameProperty[typeof(Viewbox)] = true;
            _typesWithNameProperty[typeof(Canvas)] = true;
            _typesWithNameProperty[typeof(Viewport3D)] = true;
            _typesWithNameProperty[typeof(TextBlock)] = true;
            _typesWithNameProperty[typeof(Image)] = true;
            _typesWithNameProperty[typeof(Path)] = true;
            _typesWithNameProperty[typeof(Ellipse)] = true;
            _typesWithNameProperty[typeof(Rectangle)] = true;
            _typesWithNameProperty[typeof(Polygon)] = true;
            _typesWithNameProperty[typeof(Polyline)] = true;
            _typesWithNameProperty[typeof(Line)] = true;
            _typesWithNameProperty[typeof(PerspectiveCamera)] = false;
            _typesWithNameProperty[typeof(Model3DGroup)] = false;
            _typesWithNameProperty[typeof(GeometryModel3D)] = false;
            _typesWithNameProperty[typeof(MeshGeometry3D)] = false;
            _typesWithNameProperty[typeof(PointLight)] = false;
            _typesWithNameProperty[typeof(DirectionalLight)] = false;
            _typesWithNameProperty[typeof(SpotLight)] = false;
        }

        private static WpfXamlWriter _xamlWriterInstance;

        /// <summary>
        /// Lazily created shared writer. Settings and named objects assigned through it persist for
        /// later users.
        /// </summary>
        public static IXamlWriter Instance
        {
            get
            {
                if (_xamlWriterInstance == null)
                    _xamlWriterInstance = new WpfXamlWriter();

                return _xamlWriterInstance;
            }
        }

        /// <summary>
        /// Current-culture formatting (WriteNumber, ToString of values, string.Format without a
        /// provider) relies on the invariant culture set here, so decimals use "." The previous
        /// culture is restored in finally, even when writing throws.
        /// </summary>
        public string Save(object obj)
        {
            CultureInfo savedCulture = System.Threading.Thread.CurrentThread.CurrentCulture;

            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            StringBuilder sb = new StringBuilder();

            try
            {
                if (NamedObjects != null)
                {
                    // Objects with null values are skipped. If two names refer to the same object,
                    // the name enumerated last wins.
                    _namedObjectValues = new Dictionary<object, string>();
                    foreach (string curName in NamedObjects.Keys)
                    {
                        object curObject = NamedObjects[curName];
                        if (curObject != null)
                            _namedObjectValues[curObject] = curName;
                    }
                }
                else
                {
                    _namedObjectValues = null;
                }

                if (_startComment != "")
                {
                    string startText;

                    // Plain text is wrapped, so "Draft" becomes "<!-- Draft -->". Text that
                    // already starts with "<!--" is written verbatim.
                    if (!_startComment.StartsWith("<!--"))
                        startText = "<!-- " + _startComment + " -->";
                    else
                        startText = _startComment;

                    sb.Append(startText);
                    sb.Append(Environment.NewLine);
                }

                // Without a wrapper, the object itself carries the namespace (isRoot true). With a
                // wrapper, the namespace goes on the wrapper, only if it is non-empty, and the
                // object is indented one step inside it.
                if (_rootObject == "")
                    WriteObject(obj, sb, true);
                else
                {
                    sb.Append("<");
                    sb.Append(_rootObject);

                    if ((_xamlNamespace != null) && (_xamlNamespace != ""))
                        sb.Append(" ").Append(_xamlNamespace);

                    sb.Append(">");
                    sb.Append(Environment.NewLine);

                    IncreaseIndent();
                    WriteObject(obj, sb, false);
                    DecreaseIndent();

                    sb.Append("</");
                    sb.Append(_rootObject);
                    sb.Append(">");
                }
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = savedCulture;
            }

            return sb.ToString();
        }

        void WriteObject(object obj, StringBuilder sb, bool isRoot)
        {
            WriteObjectWithKey(null, obj, sb, isRoot);
        }
        void WriteObject(object obj, StringBuilder sb)
        {
            WriteObjectWithKey(null, obj, sb, false);
        }
        void WriteObjectWithKey(object key, object obj, StringBuilder sb)
        {
            WriteObjectWithKey(key, obj, sb, false);
        }

        /// <summary>
        /// Writes an Image as Canvas.Left/Top, Width, Height and a nested BitmapImage; no other
        /// Image properties are written. Any registered name goes on the BitmapImage, not the
        /// Image.
        /// </summary>
        private void RenderImage(Image imageObj, StringBuilder sb)
        {
            if (this.ResolveImagePath == null)
                return;

            string uriText = this.ResolveImagePath(imageObj.Source as BitmapSource);
                 
            if (uriText == null || uriText == "")
                return;

            double left, top;
            string nameValue = "";

            // Canvas.GetLeft and GetTop return NaN when the attached value is unset, and
            // WriteNumber then writes "NaN".
            left = Canvas.GetLeft(imageObj);
            top = Canvas.GetTop(imageObj);

            // On a miss, TryGetValue sets nameValue to null. string.Format then writes nothing in
            // its place.
            if (_namedObjectValues != null && _namedObjectValues.TryGetValue(imageObj, out nameValue))
            {
                nameValue = string.Format(" Name=\"{0}\"", CommonXamlWriter.CheckXamlName(nameValue));
            }

            sb.Append(string.Format("{0}<Image Canvas.Left=\"{1}\" Canvas.Top=\"{2}\" Width=\"{3}\" Height=\"{4}\">{5}", IndentString, WriteNumber(left), WriteNumber(top), WriteNumber(imageObj.Width), WriteNumber(imageObj.Height), Environment.NewLine));
            IncreaseIndent();

            sb.Append(string.Format("{0}<Image.Source>{1}", IndentString, Environment.NewLine));
            IncreaseIndent();

            // Decode sizes come from the element's Width and Height, rounded by WriteDecodeSize.
            sb.Append(string.Format("{0}<BitmapImage{1} DecodePixelWidth=\"{2}\" DecodePixelHeight=\"{3}\" UriSource=\"{4}\"/>{5}", IndentString, nameValue, WriteDecodeSize(imageObj.Width), WriteDecodeSize(imageObj.Height), uriText, Environment.NewLine));

            DecreaseIndent();

            sb.Append(string.Format("{0}</Image.Source>{1}", IndentString, Environment.NewLine));
            DecreaseIndent();
            sb.Append(string.Format("{0}</Image>{1}", IndentString, Environment.NewLine));
        }

        /// <summary>
        /// Formats with the thread's current culture, which Save has made invariant, and ignores
        /// NumberFormatString. For example, 12.5 gives "12.5".
        /// </summary>
        string WriteNumber(double num)
        {
            return num.ToString();
        }

        /// <summary>
        /// Decode sizes are whole pixels; an unset size (NaN) is written as 0, which decodes the
        /// bitmap at its own size.
        /// </summary>
        string WriteDecodeSize(double size)
        {
            // Math.Round rounds halves to even, so 100.5 gives "100" and 101.5 gives "102".
            return double.IsNaN(size) ? "0" : Math.Round(size).ToString();
        }

        /// <summary>
        /// Writes one element: the opening tag, name and key, then attributes for simple properties
        /// and compact geometry. Complex properties become nested property elements, followed by
        /// content. The element self-closes when nothing nested was produced.
        /// </summary>
        void WriteObjectWithKey(object key, object obj, StringBuilder sb, bool isRoot)
        {
            string strValue;
            bool objectWithAttchedGeometry = false;

            // Images are taken out before the markup object is built, because RenderImage writes
            // its own fixed layout.
            if (obj is Image)
            {
                RenderImage(obj as Image, sb);
                return;
            }

            List<MarkupProperty> children = new List<MarkupProperty>();
            string contentValue;
            MarkupProperty contentProp = null;
            string contentPropertyName = null;

            // A string reaching this point is inline content text. It is appended escaped, without
            // indentation.
            contentValue = obj as string;
            // In practice this is reached through WriteChildren, for content values and collection
            // items.
            if (contentValue != null)
            {
                // This is a content property - so we write it as text
                sb.Append(System.Security.SecurityElement.Escape(contentValue));
                return;
            }

            MarkupObject markupObj = MarkupWriter.GetMarkupObjectFor(obj);
            Type objType = obj.GetType();

            // The short type name is used with no namespace prefix.
            string objectName = markupObj.ObjectType.Name;

            sb.Append(IndentString + "<" + objectName);

            if (isRoot)
                sb.Append(" " + _xamlNamespace);

            // Keys come from dictionary entries passed down by WriteChildren and are written with
            // ToString.
            if (key != null)
            {
                // Assume a string key for now.

                string keystring = key.ToString();

                if (keystring.Length > 0)
                    sb.Append(" x:Key=\"" + keystring + "\"");
                else
                    throw new NotImplementedException("Sample XamlWriter cannot yet handle keys that aren't strings");
            }

            string nameValue;

            if (_namedObjectValues != null && _namedObjectValues.TryGetValue(obj, out nameValue))
            {
                bool useName;

                // Types not in the table are decided once and cached. A FrameworkElement or
                // FrameworkContentElement subclass such as Button gets Name; a type such as
                // TranslateTransform gets x:Name.
                if (!_typesWithNameProperty.TryGetValue(objType, out useName))
                {
                    if (objType.IsSubclassOf(typeof(FrameworkElement)) || objType.IsSubclassOf(typeof(FrameworkContentElement)))
                        useName = true;
                    else
                        useName = false;

                    _typesWithNameProperty.Add(objType, useName);
                }

                sb.AppendFormat(" {0}Name=\"{1}\"", useName ? "" : "x:", CommonXamlWriter.CheckXamlName(nameValue));
            }

            // The content property is found from the ContentPropertyAttribute in the markup
            // object's attributes. The first match is used.
            if (!contentProperties.ContainsKey(objType))
            {
                string cp = string.Empty;

                foreach (Attribute attr in markupObj.Attributes)
                {
                    if (attr is ContentPropertyAttribute)
                    {
                        ContentPropertyAttribute cpa = attr as ContentPropertyAttribute;

                        if (cpa != null)
                        {
                            cp = cpa.Name;
                            break;
                        }
                    }
                }

                contentProperties.Add(objType, cp);
            }

            contentPropertyName = contentProperties[objType];
            strValue = string.Empty;

            // Each property goes one of four ways: the content property is kept for later; a
            // value-as-string is kept as text content; a simple value becomes an attribute; a
            // composite value becomes a property element.
            foreach (MarkupProperty mp in markupObj.Properties)
            {
                if (mp.Name == contentPropertyName)
                    contentProp = mp;
                else if (mp.IsValueAsString)
                {
                    // If several properties qualify, the last one seen is kept. Text is later
                    // written in place of the content property.
                    strValue = mp.Value as string;
                }
                else if (!mp.IsComposite)
                {
                    // These two are left out of the attributes because the geometry region below
                    // writes them in compact form.
                    if ((obj is Path && mp.Name == "Data") ||
                        (obj is GeometryDrawing && mp.Name == "Geometry"))
                    {
                    }
                    else 
                    {
                        string valueStr;

                        // The LayoutTransform value is written under the attribute name
                        // RenderTransform.
                        if (mp.Name == "LayoutTransform")
                        {
                            sb.Append(string.Format(CultureInfo.InvariantCulture, " RenderTransform=\"{0}\"", mp.Value));
                        }
                        else
                        {
                            if (mp.Value is double || mp.Value is float)
                            {
                                valueStr = "";

                                // NaN % 1 is NaN, not 0, so NaN takes the formatted branch. For
                                // example, 10.0 gives "10". With "0.000", 2.5 gives "2.500", or
                                // "2.5" on a type whose name contains "Transform".
                                if ((mp.Value is double && (double)(mp.Value) % 1 == 0) || // if a whole number
                                     (mp.Value is float && (float)(mp.Value) % 1 == 0))     // then do not write points
                                {
                                    valueStr = string.Format("{0:0}", mp.Value);
                                }
                                else
                                {
                                    if (markupObj.ObjectType.Name.IndexOf("Transform") == -1) // Transform value should not have comma added after them
                                        valueStr = string.Format(CultureInfo.InvariantCulture, _fullNumberFormatString, mp.Value);
                                    else
                                        valueStr = string.Format(CultureInfo.InvariantCulture, "{0}", mp.Value);
                                }
                            }
                            else
                            {
                                // The reflected ConvertToString is tried first. Any failure,
                                // including a missing method, falls back to manual formatting.
                                if (mp.Value is PointCollection)
                                {
                                    try
                                    {
                                        if (_pointCollectionConvertToStringMethod == null)
                                            _pointCollectionConvertToStringMethod = typeof(PointCollection).GetMethod("ConvertToString", BindingFlags.NonPublic | BindingFlags.Instance);

                                        valueStr = (string)_pointCollectionConvertToStringMethod.Invoke(mp.Value as PointCollection, new object[] { this._numberFormatString, CultureInfo.InvariantCulture });
                                    }
                                    catch
                                    {
                                        PointCollection pc = mp.Value as PointCollection;

                                        StringBuilder pcStringBuilder = new StringBuilder();

                                        // Each point is written as "x,y " with a trailing space.
                                        // With "0.000", (1, 2.5) gives "1.000,2.500 ".
                                        var oneValueFormatString = string.Format("{{0:{0}}},{{1:{0}}} ", this._numberFormatString);

                                        foreach (Point p in pc)
                                            pcStringBuilder.Append(string.Format(CultureInfo.InvariantCulture, oneValueFormatString, p.X, p.Y));

                                        valueStr = pcStringBuilder.ToString();
                                    }
                                }
                                else if (mp.Value is System.Windows.Point)
                                {
                                    Point p = (System.Windows.Point)mp.Value;

                                    // A single point also keeps the trailing space: (3, 4) gives
                                    // "3.000,4.000 ".
                                    var oneValueFormatString = string.Format("{{0:{0}}},{{1:{0}}} ", this._numberFormatString);
                                    valueStr = string.Format(CultureInfo.InvariantCulture, oneValueFormatString, p.X, p.Y);
                                }
                                else if (mp.Value is System.Windows.Media.Media3D.Point3D)
                                {
                                    Point3D p = (System.Windows.Media.Media3D.Point3D)mp.Value;
                                    // Same layout as points with three values, such as
                                    // "0.000,1.000,2.000 ". Vector3D below uses the identical
                                    // format.
                                    var oneValueFormatString = string.Format("{{0:{0}}},{{1:{0}}},{{2:{0}}} ", this._numberFormatString);
                                    valueStr = string.Format(CultureInfo.InvariantCulture, oneValueFormatString, p.X, p.Y, p.Z);
                                }
                                else if (mp.Value is System.Windows.Media.Media3D.Vector3D)
                                {
                                    Vector3D p = (System.Windows.Media.Media3D.Vector3D)mp.Value;
                                    var oneValueFormatString = string.Format("{{0:{0}}},{{1:{0}}},{{2:{0}}} ", this._numberFormatString);
                                    valueStr = string.Format(CultureInfo.InvariantCulture, oneValueFormatString, p.X, p.Y, p.Z);
                                }
                                else if (mp.Value is System.Windows.Media.Media3D.Point3DCollection)
                                {
                                    // Same reflect-then-fallback pattern as PointCollection, with
                                    // each point written as "x,y,z ".
                                    try
                                    {
                                        if (_point3dCollectionConvertToStringMethod == null)
                                            _point3dCollectionConvertToStringMethod = typeof(System.Windows.Media.Media3D.Point3DCollection).GetMethod("ConvertToString", BindingFlags.NonPublic | BindingFlags.Instance);

                                        valueStr = (string)_point3dCollectionConvertToStringMethod.Invoke(mp.Value as System.Windows.Media.Media3D.Point3DCollection, new object[] { this._numberFormatString, CultureInfo.InvariantCulture });
                                    }
                                    catch
                                    {
                                        System.Windows.Media.Media3D.Point3DCollection pc = mp.Value as System.Windows.Media.Media3D.Point3DCollection;
                                        StringBuilder pcStringBuilder = new StringBuilder();
                                        var oneValueFormatString = string.Format("{{0:{0}}},{{1:{0}}},{{2:{0}}} ", this._numberFormatString);
                                        foreach (System.Windows.Media.Media3D.Point3D p in pc)
                                            pcStringBuilder.Append(string.Format(CultureInfo.InvariantCulture, oneValueFormatString, p.X, p.Y, p.Z));
                                        valueStr = pcStringBuilder.ToString();
                                    }
                                }
                                else if (obj is TextBlock && mp.Name == "Text")
                                {
                                    // XML special characters are escaped so the text cannot end
                                    // the attribute value early or break the markup.
                                    valueStr = System.Security.SecurityElement.Escape(mp.Value.ToString());
                                }
                                else if (mp.Value is System.Windows.Media.Imaging.BitmapSource)
                                {
                                    // The bitmap is not written as an attribute. The element gets
                                    // a generated x:Name instead, such as "mh3dimage_0" when the
                                    // map is empty, and continue skips the usual attribute append.
                                    string name = string.Format("mh3dimage_{0}", Mh3dImageMap.Count);
                                    sb.Append(string.Format(CultureInfo.InvariantCulture, " x:Name=\"{0}\"", name));
                                    Mh3dImageMap.Add(name, mp.Value.ToString());
                                    continue;
                                }
                                else if (mp.Name == "Characters" && mp.StringValue != null)
                                {
                                    valueStr = mp.StringValue;
                                }
                                else if (mp.Value is ushort[])
                                {
                                    // Elements are joined with single spaces: {12, 40} gives "12
                                    // 40".
                                    valueStr = string.Join(" ", (mp.Value as ushort[]).Select(i => i.ToString()).ToArray());
                                }
                                else if (mp.Name == "GlyphOffsets" && mp.Value is IList<Point>)
                                {
                                    // Unlike the point branches, there is no trailing space here.
                                    // Offsets are joined with one space, as in "0.000,1.500
                                    // 2.000,0.000".
                                    var oneValueFormatString = string.Format("{{0:{0}}},{{1:{0}}}", this._numberFormatString);
                                    var joinSign = " ";
                                    var list = mp.Value as IList<Point>;
                                    valueStr = string.Join(joinSign, list.Select(p => string.Format(CultureInfo.InvariantCulture, oneValueFormatString, p.X, p.Y)).ToArray());
                                }
                                else if (mp.Value is IList<double>)
                                {
                                    var joinSign = " ";
                                    var list = mp.Value as IList<double>;
                                    // Each value is formatted with NumberFormatString under the
                                    // current (invariant) culture. With "0.000", [1, 2.25] gives
                                    // "1.000 2.250".
                                    valueStr = string.Join(joinSign, list.Select(i => i.ToString(this._numberFormatString)).ToArray());
                                }
                                else
                                    valueStr = mp.Value.ToString();
                            }

                            sb.Append(string.Format(CultureInfo.InvariantCulture, " {0}=\"{1}\"", mp.Name, valueStr));
                        }
                    }
                }
                else
                {
                    // This is a complex object
                    if (mp.Value.GetType() == typeof(System.Windows.Markup.NullExtension))
                    {
                        sb.Append("");
                    }
                    else
                    {
                        children.Add(mp);
                    }
                }
            }

            #region Render Path data

            // objectWithAttchedGeometry records that geometry went out as an attribute, so the
            // child loop below does not write it again.
            if (obj is Path)
            {
                Path path = obj as Path;

                if (path.Data is System.Windows.Media.PathGeometry || path.Data is System.Windows.Media.StreamGeometry)
                {
                    var pathData = "";

                    if (path.Data is System.Windows.Media.PathGeometry)
                    {
                        if (_pathGeometryConvertToStringMethod == null)
                            _pathGeometryConvertToStringMethod = typeof(PathGeometry).GetMethod("ConvertToString", BindingFlags.NonPublic | BindingFlags.Instance);

                        pathData = (string)_pathGeometryConvertToStringMethod.Invoke(path.Data as PathGeometry, new object[] { this._numberFormatString, CultureInfo.InvariantCulture });
                    }
                    else if (path.Data is StreamGeometry)
                    {
                        if (_streamGeometryConvertToStringMethod == null)
                            _streamGeometryConvertToStringMethod = typeof(StreamGeometry).GetMethod("ConvertToString", BindingFlags.NonPublic | BindingFlags.Instance);

                        pathData = (string)_streamGeometryConvertToStringMethod.Invoke(path.Data, new object[] { this._numberFormatString, CultureInfo.InvariantCulture });
                    }

                    // Empty text leaves the flag false, so Data is then written as a property
                    // element.
                    if (pathData != "")
                    {
                        sb.Append(string.Format(" Data=\"{0}\"", pathData));
                        objectWithAttchedGeometry = true;
                    }
                }
                else if (path.Data is System.Windows.Media.GeometryGroup)
                {
                    Geometry data = path.Data as System.Windows.Media.GeometryGroup;

                    StringBuilder pathData = new StringBuilder();

                    AppendGeometryGroup(pathData, data as GeometryGroup);

                    if (pathData.Length > 0)
                        pathData.Remove(pathData.Length - 1, 1);

                    // A group with no path text (ellipses, rectangles, lines) is written as a
                    // child element instead.
                    if (pathData.Length > 0)
                    {
                        sb.Append(string.Format(" Data=\"{0}\"", pathData));
                        objectWithAttchedGeometry = true;
                    }
                }
            }
            else if (obj is GeometryDrawing)
            {
                GeometryDrawing geometryDrawing = obj as GeometryDrawing;
                var geometryData = "";

                geometryData = GetGeometryXaml(geometryDrawing.Geometry);

                if (geometryData != "")
                {
                    sb.Append(string.Format(" Geometry=\"{0}\"", geometryData));
                    objectWithAttchedGeometry = true;
                }
            }

            #endregion

            // Collects everything between the tags. Whether it is empty decides between "/>" and a
            // full closing tag.
            StringBuilder childSb = new StringBuilder();

            // If there are children, render each child property in the form
            // <Class.Property>
            //     <Child1 />
            //     <Child2 />
            // </Class.Property>

            if (contentProp != null || children.Count > 0 || strValue != string.Empty)
            {
                IncreaseIndent();

                foreach (MarkupProperty markUpProp in children)
                {
                    if (objectWithAttchedGeometry && obj is Path && markUpProp.Name == "Data") // It is already saved
                        continue;

                    if (objectWithAttchedGeometry && obj is GeometryDrawing && markUpProp.Name == "Geometry")
                        continue;

                    // Property elements take the form Type.Property, for example
                    // "Canvas.Background".
                    string childName = objectName + "." + markUpProp.Name;
                    childSb.Append(IndentString + "<" + childName + ">");
                    childSb.Append(Environment.NewLine);

                    IncreaseIndent();
                    WriteChildren(childSb, markUpProp);
                    DecreaseIndent();

                    childSb.Append(IndentString + "</" + childName + ">" + Environment.NewLine);
                }

                // Value-as-string text takes precedence, so the content property is not written
                // when both exist.
                if (strValue != string.Empty)
                    childSb.Append(strValue);
                else if (contentProp != null)
                {
                    WriteChildren(childSb, contentProp);
                }

                DecreaseIndent();
            }

            // An element whose content wrote nothing still self-closes, for example <Canvas
            // Width="10"/>.
            if (childSb.Length == 0)
                sb.Append("/>" + Environment.NewLine);
            else
            {
                sb.Append(">" + Environment.NewLine);
                sb.Append(childSb);
                sb.Append(IndentString + "</" + objectName + ">" + Environment.NewLine);
            }
        }

        string GetUriText(BitmapSource bitmapSource)
        {
            string uriText = "";

            uriText = bitmapSource.ToString();

            if (UseRelativePath && OriginalFileName != null && OriginalFileName != "")
            {
                Uri xamlUri = new Uri(OriginalFileName);
                Uri photoRelativeUri = xamlUri.MakeRelativeUri(new Uri(uriText));

                uriText = photoRelativeUri.OriginalString;
            }

            return uriText;
        }

        /// <summary>
        /// Returns the compact text for PathGeometry, StreamGeometry or a group of them. Any other
        /// geometry gives "".
        /// </summary>
        string GetGeometryXaml(System.Windows.Media.Geometry geometryData)
        {
            string geometryStr = "";

            if (geometryData is System.Windows.Media.PathGeometry || geometryData is System.Windows.Media.StreamGeometry)
            {
                if (geometryData is System.Windows.Media.PathGeometry)
                {
                    geometryStr = GetPathGeometryXaml(geometryData as PathGeometry);
                }
                else
                {
                    geometryStr = GetStreamGeometryXaml(geometryData as StreamGeometry);
                }
            }
            else if (geometryData is System.Windows.Media.GeometryGroup)
            {
                GeometryGroup geometryGroupData = geometryData as GeometryGroup;
                StringBuilder pathData = new StringBuilder();

                AppendGeometryGroupXaml(pathData, geometryGroupData);

                // Removes the single trailing space left by the last appended child.
                if (pathData.Length > 0)
                    pathData.Remove(pathData.Length - 1, 1);

                geometryStr = pathData.ToString();
            }

            return geometryStr;
        }


        /// <summary>
        /// Returns "" for null. When the reflected call fails for any reason, the geometry's own
        /// ToString is used instead.
        /// </summary>
        string GetPathGeometryXaml(PathGeometry pathGeometry)
        {
            if (pathGeometry == null)
                return "";

            try
            {
                if (_pathGeometryConvertToStringMethod == null)
                    _pathGeometryConvertToStringMethod = typeof(PathGeometry).GetMethod("ConvertToString", BindingFlags.NonPublic | BindingFlags.Instance);

                return (string)_pathGeometryConvertToStringMethod.Invoke(pathGeometry, new object[] { this.NumberFormatString, CultureInfo.InvariantCulture });
            }
            catch
            {
                return pathGeometry.ToString();
            }
        }

        /// <summary>
        /// Same pattern as GetPathGeometryXaml, for StreamGeometry.
        /// </summary>
        string GetStreamGeometryXaml(StreamGeometry streamGeometry)
        {
            if (streamGeometry == null)
                return "";

            try
            {
                if (_streamGeometryConvertToStringMethod == null)
                    _streamGeometryConvertToStringMethod = typeof(StreamGeometry).GetMethod("ConvertToString", BindingFlags.NonPublic | BindingFlags.Instance);

                return (string)_streamGeometryConvertToStringMethod.Invoke(streamGeometry, new object[] { this.NumberFormatString, CultureInfo.InvariantCulture });
            }
            catch
            {
                return streamGeometry.ToString();
            }
        }

        /// <summary>
        /// Walks the group depth-first, in child order, and adds path and stream geometries. Each
        /// non-empty piece is followed by one space, and empty pieces are skipped.
        /// </summary>
        private void AppendGeometryGroupXaml(StringBuilder pathData, GeometryGroup pathGeometryGroup)
        {
            string curData;

            foreach (System.Windows.Media.Geometry pathGeometry in pathGeometryGroup.Children)
            {
                curData = "";

                if (pathGeometry is GeometryGroup)
                {
                    AppendGeometryGroupXaml(pathData, pathGeometry as GeometryGroup);
                }
                else if (pathGeometry is PathGeometry)
                {
                    curData = GetPathGeometryXaml(pathGeometry as PathGeometry);
                }
                else if (pathGeometry is StreamGeometry)
                {
                    curData = GetStreamGeometryXaml(pathGeometry as StreamGeometry);
                }

                if (curData != "")
                {
                    pathData.Append(curData);
                    pathData.Append(" ");
                }
            }
        }


        /// <summary>
        /// Used for Path.Data. Only PathGeometry children, including those in nested groups, are
        /// added, each followed by a space. Other geometry types are skipped.
        /// </summary>
        private void AppendGeometryGroup(StringBuilder pathData, GeometryGroup pathGeometryGroup)
        {
            string curData;

            foreach (System.Windows.Media.Geometry pathGeometry in pathGeometryGroup.Children)
            {
                if (pathGeometry is GeometryGroup)
                {
                    AppendGeometryGroup(pathData, pathGeometry as GeometryGroup);
                }
                else if (pathGeometry is PathGeometry)
                {
                    var pg = pathGeometry as PathGeometry;

                    try
                    {
                        if (_pathGeometryConvertToStringMethod == null)
                            _pathGeometryConvertToStringMethod = typeof(PathGeometry).GetMethod("ConvertToString", BindingFlags.NonPublic | BindingFlags.Instance);

                        curData = (string)_pathGeometryConvertToStringMethod.Invoke(pg, new object[] { _numberFormatString, CultureInfo.InvariantCulture });
                    }
                    catch
                    {
                        curData = pg.ToString();
                    }

                    pathData.Append(curData);
                    pathData.Append(" ");
                }
            }
        }

        /// <summary>
        /// IList is tested before IDictionary, so a value that is both is written as a plain list
        /// without keys. Any other composite value is written as one object.
        /// </summary>
        void WriteChildren(StringBuilder sb, MarkupProperty markupProp)
        {
            IList collection;
            System.Collections.IDictionary dictionary;

            if (!markupProp.IsComposite)
            {
                // There are no children
                WriteObject(markupProp.Value, sb);
                return;
            }

            // If the child is a collection, enumerate it
            collection = markupProp.Value as IList;
            dictionary = markupProp.Value as System.Collections.IDictionary;

            if (collection != null)
            {
                foreach (object obj in collection)
                {
                    WriteObject(obj, sb);
                }
            }
            else if (dictionary != null)
            {
                // Each entry goes through WriteObjectWithKey so its key can be written as x:Key.
                foreach (object key in dictionary.Keys)
                {
                    WriteObjectWithKey(key, dictionary[key], sb);
                }
            }
            else
            {
                WriteObject(markupProp.Value, sb);
            }

        }

        private string IndentString
        {
            get { return GetIndentString(_indent); }
        }

        private string GetIndentString(int indent)
        {
            if (indent == 0)
                return "";

            // Returns indent spaces; 8 gives eight spaces.
            return " ".PadLeft(indent);
        }

        private void IncreaseIndent()
        {
            _indent += IndentStep;
        }
        private void DecreaseIndent()
        {
            // Clamped at zero because a negative width would make PadLeft throw.
            _indent -= IndentStep;
            if (_indent < 0)
                _indent = 0;
        }
    }
}
