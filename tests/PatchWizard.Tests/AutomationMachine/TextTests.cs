/*
 * Unit tests for the AutomationMachine.Data text, naming, LINQ, parsing, time, XML, cloning and
 * serialization helpers, each run on in-memory input with no machine state. The theories pin exact
 * output, such as the unit and sign of a byte count and where long text wraps. The facts check
 * repeatable enumeration, argument checks at call time, namespace stripping and deep copies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Linq;
using AutomationMachine.Data;
using Xunit;

namespace PatchWizard.Tests.AutomationMachine
{
    public class TextTests
    {
        /// <summary>
        /// Wrapped text uses the platform line break, so the expected strings write each break as |
        /// and swap NL in.
        /// </summary>
        static readonly string NL = Environment.NewLine;

        /// <summary>
        /// With limit 3, "aaa  bbb ccc" breaks at each whitespace run once a line reaches 3
        /// characters, and the double space is dropped rather than starting the next line. Null
        /// gives an empty string.
        /// </summary>
        [Theory]
        [InlineData(null, "")]
        [InlineData("ab", "ab")]
        [InlineData("aaa  bbb ccc", "aaa|bbb|ccc")]
        public void BreakLongString_WrapsAtWhitespaceAfterLimit(string text, string expected) =>
            Assert.Equal(expected.Replace("|", NL), AMString.BreakLongString(text, 3));

        /// <summary>
        /// Units step at powers of 1024: 2048 is 2 KB, 3 &lt;&lt; 20 is 3 MB and 5 &lt;&lt; 30 is 5
        /// GB. Negative counts keep the minus sign and pick the same unit.
        /// </summary>
        [Theory]
        [InlineData(5, "5 B")]
        [InlineData(-5, "-5 B")]
        [InlineData(2048, "2 KB")]
        [InlineData(-2048, "-2 KB")]
        [InlineData(3L << 20, "3 MB")]
        [InlineData(5L << 30, "5 GB")]
        public void GetSizeReadable_PicksUnitAndSign(long bytes, string expected) =>
            Assert.Equal(expected, AMString.GetSizeReadable(bytes));

        /// <summary>
        /// "A" and "A (1)" are taken, so "A" moves on to "A (2)", while a free name comes back
        /// unchanged.
        /// </summary>
        [Theory]
        [InlineData("B", "B")]
        [InlineData("A", "A (2)")]
        public void GetAvailableName_NumbersTakenNames(string name, string expected)
        {
            var taken = new HashSet<string> { "A", "A (1)" };
            Assert.Equal(expected, Naming.GetAvailableName(name, taken.Contains));
        }

        [Fact]
        public void DistinctBy_KeepsFirstPerKeyOnEveryEnumeration()
        {
            // The keys are lengths 1, 2, 1, 2, 3, so the first string of each length is kept.
            // Enumerating twice checks that the result can be read again and gives the same items.
            var result = new[] { "a", "bb", "c", "dd", "eee" }.DistinctBy(s => s.Length);
            Assert.Equal(new[] { "a", "bb", "eee" }, result.ToList());
            Assert.Equal(new[] { "a", "bb", "eee" }, result.ToList());
            // The comparer applies to the keys, so "a" and "A" count as one and the first is kept.
            Assert.Equal(new[] { "a" }, new[] { "a", "A" }.DistinctBy(s => s, StringComparer.OrdinalIgnoreCase));
        }

        [Fact]
        public void DistinctBy_ChecksArgumentsAtCallTime()
        {
            // The exceptions must come from the DistinctBy call itself, before any enumeration, so
            // the argument checks are not deferred to the iterator.
            Assert.Throws<ArgumentNullException>(() => { ((string[])null).DistinctBy(s => s); });
            Assert.Throws<ArgumentNullException>(() => { new[] { "a" }.DistinctBy((Func<string, int>)null); });
        }

        [Fact]
        public void ParseGuid_GivesEmptyForBadInput()
        {
            var id = Guid.NewGuid();
            Assert.Equal(id, id.ToString().ParseGuid());
            // A string that is not a GUID gives Guid.Empty instead of throwing.
            Assert.Equal(Guid.Empty, "not-a-guid".ParseGuid());
        }

        [Fact]
        public void UtcToLocalTime_TreatsTicksAsUtc()
        {
            // The ticks come from a DateTime of unspecified kind. Converting the local result back
            // to UTC must give the same ticks, which shows they were read as UTC.
            var ticks = new DateTime(2020, 6, 1, 12, 0, 0).Ticks;
            var local = Conversion.UtcToLocalTime(ticks);
            Assert.Equal(DateTimeKind.Local, local.Kind);
            Assert.Equal(ticks, local.ToUniversalTime().Ticks);
        }

        [Fact]
        public void RemoveAllNamespaces_StripsNamespacesFromNames()
        {
            // Both the prefixed root and its child lose their namespace, and the xmlns declaration
            // goes with them.
            var doc = XDocument.Parse("<a:r xmlns:a='urn:a'><a:c>t</a:c></a:r>").RemoveAllNamespaces();
            Assert.Equal("<r><c>t</c></r>", doc.Root.ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// A leaf keeps its text and attributes, minus namespace declarations and with prefixed
        /// attribute names reduced to local names. An element with children keeps only those
        /// children, so in the second case the root's id attribute and its text t are dropped.
        /// </summary>
        [Theory]
        [InlineData("<r id='1'>t</r>", "<r id=\"1\">t</r>")]
        [InlineData("<r id='1'>t<c k='v'>u</c></r>", "<r><c k=\"v\">u</c></r>")]
        [InlineData("<r xmlns='urn:r' xmlns:p='urn:p' p:k='v'>t</r>", "<r k=\"v\">t</r>")]
        public void RemoveAllNamespaces_LeafKeepsValueAndAttributes_ParentOnlyChildren(string xml, string expected) =>
            Assert.Equal(expected, XDocument.Parse(xml).RemoveAllNamespaces().Root.ToString(SaveOptions.DisableFormatting));

        [Fact]
        public void Clone_MakesDeepCopy()
        {
            // Comparing the inner arrays by reference shows the copy is deep; Assert.Equal then
            // checks that the contents match element by element.
            var source = new List<int[]> { new[] { 1, 2 } };
            var copy = (List<int[]>)ObjectCloner.Clone(source);
            Assert.NotSame(source[0], copy[0]);
            Assert.Equal(source, copy);
        }

        [Fact]
        public void ObjectUtils_NamesMemberAndSerializes()
        {
            var s = "x";
            // Only member access expressions give a name; a constant body throws
            // ArgumentException.
            Assert.Equal("Length", ObjectUtils.GetPropertyName(() => s.Length));
            Assert.Throws<ArgumentException>(() => ObjectUtils.GetPropertyName(() => 1));
            // The bytes must read back through BinaryFormatter as an equal array.
            var bytes = new[] { 7, 8 }.ToByteArray();
            Assert.Equal(new[] { 7, 8 }, new BinaryFormatter().Deserialize(new MemoryStream(bytes)));
        }
    }
}
