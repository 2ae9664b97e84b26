using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using IxdeRio.Core.Caching;
using IxdeRio.Core.Cryptography;
using IxdeRio.Core.Data;
using IxdeRio.Core.Drawing;
using IxdeRio.Core.Rtf;
using IxdeRio.Core.Unity;
using IxdeRio.Core.Xml;
using Unity;
using Xunit;

namespace IxdeRio.Core.Tests
{
    public class CacheEntry
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public int Size { get; set; }
    }

    public class TestCache
    {
        [XmlArray("Entries", IsNullable = true)]
        [XmlArrayItem("CacheEntry")]
        public List<CacheEntry> Entries { get; set; }
    }

    public interface IGreeter { string Greet(); }
    public class RuntimeGreeter : IGreeter { public string Greet() { return "runtime"; } }
    public class DesignGreeter : IGreeter { public string Greet() { return "design"; } }

    public class CoreHelpersTests
    {
        [Fact]
        public void AppCache_AddsReadsAndDeletesEntries()
        {
            string appData = Path.Combine(Path.GetTempPath(), "ixderio-cache-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            try
            {
                Assert.Null(AppCacheHelper.ReadCache<TestCache>().Entries);

                AppCacheHelper.AddEntry<CacheEntry, TestCache>("Entries", new CacheEntry { Name = "a", Size = 1 });
                AppCacheHelper.AddEntry<CacheEntry, TestCache>("Entries", new CacheEntry { Name = "b", Size = 2 });
                AppCacheHelper.AddEntry<CacheEntry, TestCache>("Entries", new CacheEntry { Name = "a", Size = 1 });

                var entries = AppCacheHelper.ReadCache<TestCache>().Entries;
                Assert.Equal(new[] { "a:1", "b:2" }, entries.Select(e => e.Name + ":" + e.Size));
                Assert.Single(Directory.GetFiles(appData, AppCacheHelper.CacheFileName, SearchOption.AllDirectories));

                AppCacheHelper.DeleteEntry<CacheEntry, TestCache>("Entries", new CacheEntry { Name = "a", Size = 1 });
                Assert.Equal("b", AppCacheHelper.ReadCache<TestCache>().Entries.Single().Name);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
                Directory.Delete(appData, true);
            }
        }

        [Fact]
        public void XmlHelper_SavesLoadsAndComparesEntities()
        {
            string file = Path.GetTempFileName();
            var cache = new TestCache { Entries = new List<CacheEntry> { new CacheEntry { Name = "x", Size = 7 } } };
            Assert.True(XmlHelper.SaveXmlEntity(cache, file));
            var loaded = XmlHelper.LoadXmlEntity<TestCache>(file);
            File.Delete(file);
            Assert.Equal(7, loaded.Entries.Single().Size);
            Assert.Null(XmlHelper.LoadXmlEntity<TestCache>(file));

            var element = XmlHelper.GetXElementFromEntity(new CacheEntry { Name = "x", Size = 7 });
            Assert.Equal("CacheEntry", element.Name.LocalName);
            Assert.Equal("7", element.Attribute("Size").Value);
            Assert.True(XmlHelper.AreXElementsEqual(element, XmlHelper.GetXElementFromEntity(new CacheEntry { Name = "x", Size = 7 })));
            Assert.False(XmlHelper.AreXElementsEqual(element, XmlHelper.GetXElementFromEntity(new CacheEntry { Name = "x", Size = 8 })));
            Assert.False(XmlHelper.AreXElementsEqual(element, XmlHelper.GetXElementFromEntity(new CacheEntry { Size = 7 })));
            Assert.Equal("7", XmlHelper.GetXElementFromEntity(cache).Element("Entries").Element("CacheEntry").Attribute("Size").Value);
        }

        [Fact]
        public void Rtf_ConvertsFormattedTextAndRejectsPlainText()
        {
            string rtf = @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}{\colortbl;\red0\green0\blue0;}\viewkind4 \b Bold \b0 and \i italic \i0 and \ul under \ul0 \'21\'3f\par }";
            string plain;
            Assert.True(RtfHelper.IsRtf(rtf));
            Assert.True(RtfHelper.ConvertToPlainText(rtf, out plain));
            Assert.Equal("Bold and italic and under !?", plain);
            Assert.True(RtfHelper.ConvertToPlainText(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\b Bold \b0 text\par }", out plain));
            Assert.Equal("Bold text", plain);

            Assert.False(RtfHelper.IsRtf("just text"));
            Assert.False(RtfHelper.ConvertToPlainText("just text", out plain));
            Assert.Equal("just text", plain);
        }

        [Fact]
        public void Md5_HashesKnownString()
        {
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Md5.EncryptMd5("abc"));
        }

        [Fact]
        public void QueryBuilder_BuildsInsertAndWhereClauses()
        {
            var builder = new SqlQueryBuilder();
            Assert.Equal("INSERT INTO People (Id,Name) VALUES (@Id,@Name)", builder.CreateInsert("People", new List<string> { "Id", "Name" }));

            builder.AddWhereField(QueryBooleanOperator.And, "Name", QueryComparisonOperator.Equal, "O'Hara");
            builder.AddWhereField(QueryBooleanOperator.Or, "Id", QueryComparisonOperator.In, "1,2");
            builder.AddWhereField(QueryBooleanOperator.And, "Deleted", QueryComparisonOperator.IsNull, "ignored");
            builder.AddWhereField(QueryBooleanOperator.And, "Age", QueryComparisonOperator.Major, "3", false);
            Assert.Equal("WHERE Name = 'O''Hara' OR Id IN (1,2) AND Deleted IS NULL  AND Age > 3", builder.WhereStatement);
        }

        [Fact]
        public void Drawing_DrawsGradientLinesAndConvertsHexColours()
        {
            using (Bitmap horizontal = DrawingHelper.DrawHorizontalLineWithGradient(50, "#FF0000", "0000FF", 2))
            {
                Assert.Equal(new Size(50, 2), horizontal.Size);
                Assert.True(horizontal.GetPixel(0, 0).R > 200 && horizontal.GetPixel(0, 0).B < 50);
                Assert.True(horizontal.GetPixel(49, 0).B > 200 && horizontal.GetPixel(49, 0).R < 50);
            }
            using (Bitmap vertical = DrawingHelper.DrawVerticalLineWithGradient(40, "00FF00", "FF0000", 3))
            {
                Assert.Equal(new Size(3, 40), vertical.Size);
                Assert.True(vertical.GetPixel(0, 0).G > 200);
                Assert.True(vertical.GetPixel(0, 39).R > 200 && vertical.GetPixel(0, 39).G < 50);
            }

            Color color = DrawingHelper.FromColorHexString("1A2b3C");
            Assert.Equal(Color.FromArgb(0x1A, 0x2B, 0x3C), color);
            Assert.Equal("#1A2B3C", DrawingHelper.ToHexString(color));
        }

        [Fact]
        public void ContainerHelper_ResolvesRuntimeOrDesignMapping()
        {
            var container = new UnityContainer();
            ContainerHelper.RegisterType<IGreeter, RuntimeGreeter, DesignGreeter>(container);
            Assert.Equal("runtime", ContainerHelper.Resolve<IGreeter>(container, false).Greet());
            Assert.Equal("design", ContainerHelper.Resolve<IGreeter>(container, true).Greet());
            Assert.Null(ContainerHelper.Resolve<IDisposable>(new UnityContainer(), false));
        }
    }
}
