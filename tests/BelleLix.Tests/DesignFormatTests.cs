using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using BelleLix.MathEx.GraphAlgorithms;
using BelleLix.Utilities.Compression;
using BelleLix.Utilities.Serialization;
using Xunit;

namespace BelleLix.Tests
{
    /// <summary>
    /// The default design-file format: an object graph as XML, compressed.
    /// </summary>
    public class DesignFormatTests
    {
        [Serializable]
        public class Item
        {
            public string Name;
            public Item Parent;
            public List<Item> Children = new List<Item>();
            [NonSerialized] public object Cache = new object();
            [NonSerialized] public bool Rebound;

            [OnDeserialized]
            private void OnDeserialized(StreamingContext context)
            {
                Rebound = true;
            }
        }

        [Fact]
        public void AGraphWithCyclesRoundTripsThroughTheCompressedFile()
        {
            var root = new Item { Name = "world" };
            var child = new Item { Name = "wall", Parent = root };
            root.Children.Add(child);
            root.Children.Add(child);

            var file = new MemoryStream();
            CompressionHelper.CompressToStream(new XmlSerializer().Serialize(root), file);
            file.Position = 0;
            var loaded = (Item)new XmlSerializer().Deserialize(CompressionHelper.DecompressFromStream(file));

            Assert.Equal("world", loaded.Name);
            Assert.Same(loaded.Children[0], loaded.Children[1]);
            Assert.Same(loaded, loaded.Children[0].Parent);
            Assert.Null(loaded.Cache);
            Assert.True(loaded.Rebound);
        }

        [Fact]
        public void AClassSavedUnderItsDeprecatedNameLoads()
        {
            string xml = new XmlSerializer().Serialize(new Cost(2.5))
                .Replace("BelleLix.MathEx.GraphAlgorithms.Cost", "BelleLix.MathEx.Graph.Cost");

            var cost = Assert.IsType<Cost>(new XmlSerializer().Deserialize(xml));
            Assert.Equal(2.5, cost.Weight);
        }
    }
}
