using System;
using System.Collections.Generic;
using BelleLix.Utilities;
using Xunit;

namespace BelleLix.Tests
{
    /// <summary>
    /// Registration at start: every crawler attribute on a class is handed that class.
    /// </summary>
    public class ClassCrawlerTests
    {
        public static readonly List<Type> Registered = new List<Type>();

        [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
        public class RegisterAttribute : Attribute, ICrawlerInitializerAttribute
        {
            public bool Initialize(Type type)
            {
                Registered.Add(type);
                return false;
            }
        }

        [Register, Register]
        public class Registrable
        {
        }

        [Fact]
        public void CrawlHandsEachAttributedClassToItsAttributes()
        {
            Registered.Clear();
            ClassCrawler.Crawl(new[] { typeof(ClassCrawlerTests).Assembly, typeof(ClassCrawlerTests).Assembly });

            Assert.Equal(new[] { typeof(Registrable), typeof(Registrable) }, Registered);
        }
    }
}
