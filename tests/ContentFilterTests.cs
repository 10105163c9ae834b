/*
 * Runs ContentFilter against list files written fresh for each test, covering whole-word term
 * matching, the list of terms found by the last check, encrypted and plain list files, site
 * matching and switching the terms list after construction. The constructor points all four static
 * paths into a temporary folder for this test instance, and Dispose deletes that folder, so no
 * test sees another's files.
 */
using System;
using System.IO;
using ElbeNo;
using Xunit;

namespace Tests
{
    // ContentFilter reads its list files from public static paths, set here to files written in a
    // temporary folder before each filter is constructed.
    public class ContentFilterTests : IDisposable
    {
        // "bastet blocked terms file", "casino" and "poker", each encrypted with Encryption's key.
        private static readonly String[] encryptedTerms = new String[]
        {
            "9kAH/TnrSvmxs7iO+ezgrRsCBiWA1pN0LR0dFy+qMpo=",
            "bf1d3Al1B9w1DFRD51WbuA==",
            "kH8GkTQcUV830jmsr6q4Tg=="
        };

        /// <summary>
        /// The GUID in the folder name keeps each test instance's files apart from those of any
        /// other instance or run.
        /// </summary>
        private readonly String dir = Path.Combine(Path.GetTempPath(), "contentfilter-" + Guid.NewGuid().ToString("N"));

        public ContentFilterTests()
        {
            Directory.CreateDirectory(dir);
            // Each list's first line is the same marker text that the encrypted list begins with;
            // cat, dog and example-site.com are the entries the tests match against.
            ContentFilter.blockedTermsPath = write("BlockedTerms.txt", "bastet blocked terms file", "cat", "dog");
            ContentFilter.blockedSitesPath = write("BlockedSites.txt", "bastet blocked sites file", "example-site.com");
            // These two files are only named here, not written; StoredHitsLoad writes the terms
            // one itself before it builds a filter.
            ContentFilter.foundBlockedTermsPath = Path.Combine(dir, "FoundBlockedTerms.txt");
            ContentFilter.foundBlockedSitesPath = Path.Combine(dir, "foundBlockedSites.txt");
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Returns the full path so it can be assigned straight to a static list path or passed to
        /// loadBlockedTerms.
        /// </summary>
        private String write(String name, params String[] lines)
        {
            String path = Path.Combine(dir, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        [Fact]
        public void WholeWordIsBlockedAndListed_TermInsideWordAndEmptyTextAreClean()
        {
            ContentFilter filter = new ContentFilter();

            Assert.False(filter.CheckContents("a cat sat on the mat"));
            Assert.Equal(new object[] { "cat" }, filter.FoundBlockedTerms.ToArray());

            // cat inside cathedral does not count. The found list from the previous call is also
            // gone, so it is empty rather than still holding cat.
            Assert.True(filter.CheckContents("the cathedral"));
            Assert.Empty(filter.FoundBlockedTerms);
            Assert.True(filter.CheckContents(""));
            Assert.True(filter.CheckContents("   "));
        }

        [Fact]
        public void TermAtStartIsBlocked()
        {
            ContentFilter filter = new ContentFilter();

            // A term at the very start of the text, with nothing before it, still counts as a
            // whole word.
            Assert.False(filter.CheckContents("cat on the mat"));
            Assert.Equal(new object[] { "cat" }, filter.FoundBlockedTerms.ToArray());
        }

        [Fact]
        public void TextIsBlockedWhenAnyTermIsFound()
        {
            ContentFilter filter = new ContentFilter();

            // dog inside hotdog is not a whole word, so only cat is listed even though both are
            // terms.
            Assert.False(filter.CheckContents("a cat and a hotdog"));
            Assert.Equal(new object[] { "cat" }, filter.FoundBlockedTerms.ToArray());
        }

        [Fact]
        public void EncryptedTermsListLoadsAndBlocks()
        {
            // The path is set before the filter is built, so the new filter loads this list. Only
            // the encrypted entries then count, which is why cat is clean.
            ContentFilter.blockedTermsPath = write("Encrypted.txt", encryptedTerms);
            ContentFilter filter = new ContentFilter();

            Assert.False(filter.CheckContents("no poker tonight"));
            Assert.True(filter.CheckContents("a cat"));
        }

        [Fact]
        public void StoredHitsLoad_PlainTextStoredHitsAreIgnored()
        {
            // This writes to the found-terms path set in the constructor, so a new filter loads
            // these stored hits. The second write replaces them with unencrypted lines, which fail
            // to decrypt and leave the list empty.
            write("FoundBlockedTerms.txt", encryptedTerms[1], encryptedTerms[2]);
            Assert.Equal(new object[] { "casino", "poker" }, new ContentFilter().FoundBlockedTerms.ToArray());

            write("FoundBlockedTerms.txt", "casino", "poker");
            Assert.Empty(new ContentFilter().FoundBlockedTerms);
        }

        [Fact]
        public void BlockedSiteMatchesEntryInsideLongerAddress()
        {
            ContentFilter filter = new ContentFilter();

            Assert.True(filter.blockedSite("http://WWW.Example-Site.com/page"));
            Assert.False(filter.blockedSite("www.example.org"));
        }

        [Fact]
        public void LoadBlockedTermsSwitchesTheList()
        {
            ContentFilter filter = new ContentFilter();
            // Loading another file on an existing filter replaces its terms rather than adding to
            // them, so cat is now clean and casino is blocked.
            filter.loadBlockedTerms(write("Other.txt", "bastet blocked terms file", "casino"));

            Assert.True(filter.CheckContents("a cat"));
            Assert.False(filter.CheckContents("the casino"));
        }
    }
}
