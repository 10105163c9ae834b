/*
 * Screens text and site addresses against word and site lists kept in a config folder beside the
 * executable. The constructor loads the term list, the site list and any previously recorded found
 * terms. A list whose header line is missing is passed through Encryption.Decrypt, and the term
 * list is then checked again. CheckContents tests each term as a case-insensitive regex and
 * collects the terms that stand alone in a shared list, while blockedSite does a case-insensitive
 * substring test. Load errors go to the Windows event log instead of being thrown, so a failed
 * load can leave a list null.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace ElbeNo
{
    public class ContentFilter
    {
        /// <summary>
        /// These paths are static, so a change made through BlockedTermsPath applies to every
        /// instance created afterwards.
        /// </summary>
        public static String blockedTermsPath = Application.StartupPath + @"\config\BlockedTerms.txt";
        public static String foundBlockedTermsPath = Application.StartupPath + @"\config\FoundBlockedTerms.txt";
        public static String blockedSitesPath = Application.StartupPath + @"\config\BlockedSites.txt";
        public static String foundBlockedSitesPath = Application.StartupPath + @"\config\foundBlockedSites.txt";
        public static String loginInfoPath = Application.StartupPath + @"\config\LoginInfo.txt";

        /// <summary>
        /// Starts out empty in the constructor, may be replaced by loadFoundBlockedTerms, and is
        /// emptied at the start of each CheckContents call.
        /// </summary>
        private ArrayList foundBlockedTerms;
        private String[] blockedTerms;
        private String[] blockedSites;

        public String[] BlockedTerms
        {
            set
            {
                // Replaces the terms directly, with no header check or decryption, unlike
                // loadBlockedTerms.
                this.blockedTerms = value;
            }
        }

        public ArrayList FoundBlockedTerms
        {
            get
            {
                // Hands out the live list, so the next CheckContents call clears and refills the
                // object callers hold.
                return this.foundBlockedTerms;
            }
        }

        public String BlockedTermsPath
        {
            set
            {
                // Only later constructions or explicit loadBlockedTerms calls read the new path;
                // already-loaded terms are unchanged.
                blockedTermsPath = value;
            }
        }


        public ContentFilter()
        {
           
            try
            {
                // Created before any load so the list exists even when no found-terms file is
                // present; loadFoundBlockedTerms may then replace it.
                this.foundBlockedTerms = new ArrayList();
                // Each loader catches and logs its own errors, so one missing or bad file does not
                // stop the later loads.
                loadBlockedTerms(blockedTermsPath);
                loadBlockedSites(blockedSitesPath);
                loadFoundBlockedTerms(foundBlockedTermsPath);
                loadFoundBlockedSites(foundBlockedSitesPath);
            }
            catch (Exception ex)
            {
                // Writing to the event log can itself throw, and that failure is swallowed so
                // construction still completes.
                try
                {
                    EventLog.WriteEntry("ContentFilter", ex.Message);
                }
                catch (Exception)
                {
                }
            }
        }

        public Boolean CheckContents(string textToCheck)
        {
            // Returns true when the text is clean; empty or whitespace-only text is always clean.
            // A null text or null term list is logged and reported as not clean.
            bool result = true;

            try
            {
                textToCheck = textToCheck.Trim();
                this.foundBlockedTerms.Clear();
                if (textToCheck.Length > 0)
                {

                    // A term matches only when the character just before and just after its first
                    // occurrence is not an ASCII letter, so "ass" inside "class" is let through.
                    // The text is clean only when no term was found.
                    foreach (String term in this.blockedTerms)
                    {
                        try
                        {
                            if (Regex.IsMatch(textToCheck, term, RegexOptions.IgnoreCase))
                            {
                                result = false;
                                // Matches one ASCII letter only, so digits, punctuation, spaces
                                // and accented letters all count as word boundaries.
                                Regex regex = new Regex("[a-zA-Z]");
                                // Points at the character just before the first occurrence; for
                                // "you ass!" and the term "ass" this is index 3, a space, so the
                                // check moves on to the following character.
                                int index = textToCheck.ToLower().IndexOf(term.ToLower()) - 1;
                                String charToCheck = "";

                                if (index > -1)
                                {
                                    charToCheck = textToCheck.Substring(index, 1);

                                    if (regex.IsMatch(charToCheck))
                                    {
                                        result = true;
                                    }
                                    else
                                    {
                                        result = false;
                                    }
                                }
                                else
                                {
                                    // A term at the very start has no preceding letter, so the
                                    // end check below decides.
                                    result = false;
                                }

                              

                                if (!result)
                                {
                                    // Points just past the first occurrence: for "you ass!" 4 + 3
                                    // = 7 gives '!', not a letter, so "ass" is recorded. For "you
                                    // ass" the index 7 equals the length, so no character is read
                                    // and the term is recorded.
                                    index = textToCheck.ToLower().IndexOf(term.ToLower()) + term.Length;
                                    charToCheck = "";
                                    if (index < textToCheck.Length)
                                    {
                                        charToCheck = textToCheck.Substring(index, 1);

                                        if (regex.IsMatch(charToCheck))
                                        {
                                            result = true;
                                        }
                                        else
                                        {
                                            result = false;
                                        }
                                    }
                                }

                                if (!result)
                                {
                                    
                                    this.foundBlockedTerms.Add(term);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A term that is not a valid regex makes IsMatch throw; it is logged
                            // and skipped, and the remaining terms are still checked.
                            EventLog.WriteEntry("Bastet - CheckContents", "Invalid term : " + term + Environment.NewLine + ex.Message);
                        }


                    }
                    // Recomputed from the list, so the per-term flag values left over from the
                    // loop do not decide the outcome.
                    result = this.foundBlockedTerms.Count == 0;
                }

            }
            catch (Exception ex)
            {
                // Reached, for example, when textToCheck is null and Trim throws.
                result = false;
                EventLog.WriteEntry("Bastet - CheckContents", ex.Message);
            }

            return result;
        }

        public Boolean blockedSite(string site)
        {
            bool result = false;
            // If blockedSites is null because loading failed, this loop throws and the exception
            // reaches the caller.
            foreach (String blockedSite in this.blockedSites)
            {
                if (site.ToLower().Contains(blockedSite.ToLower()))
                {
                    result = true;
                    break;
                }
            }

            return result;

        }

        public void loadBlockedTerms(string path)
        {
            try
            {
                this.blockedTerms = File.ReadAllLines(path);
                // The header must be the first line; if it is not, the lines are treated as
                // encrypted and decrypted. An empty file makes the index in validateBlockedTerms
                // throw, which the catch below logs.
                if (!validateBlockedTerms())
                {
                    this.blockedTerms = Encryption.Decrypt(this.blockedTerms);
                }

                // Checked again after decryption; the header line stays in the array and is tested
                // like any other term.
                if (!validateBlockedTerms())
                {
                    try
                    {
                        EventLog.WriteEntry("!! Invalid Blocked Terms !!", "Blocked Terms file has been tampered with.  Reinstall Bastet");
                    }
                    catch (Exception) { }


                    MessageBox.Show("Blocked Terms file has been tampered with.  Reinstall Bastet");
                    // Application.Exit returns to this method, and blockedTerms keeps the lines
                    // that failed the check.
                    Application.Exit();
                }
            }
            catch (Exception ex)
            {
                try
                {
                    EventLog.WriteEntry("loadBlockedTerms", ex.Message);
                }
                catch (Exception) { }

            }
        }

        private void loadBlockedSites(string path)
        {
            try
            {
                this.blockedSites = File.ReadAllLines(path);
                // The header may sit on any line here, unlike the terms file, and after decryption
                // no second check or warning is made.
                if (!validateBlockedSites())
                {
                    this.blockedSites = Encryption.Decrypt(this.blockedSites);
                }

            }
            catch (Exception ex)
            {
                try
                {
                    EventLog.WriteEntry("loadBlockedSites", ex.Message);
                }
                catch (Exception) { }
            }
        }

        public void loadFoundBlockedTerms(string path)
        {
            try
            {
                string[] lines = new string[0];
                if (File.Exists(path))
                {
                    lines = File.ReadAllLines(path);
                }

                // A missing or empty file keeps the existing list, which is the empty one made by
                // the constructor.
                if (lines != null && lines.Length > 0)
                {

                    // Found-term files are always decrypted; no header check is applied to them.
                    lines = Encryption.Decrypt(lines);
                    // These recorded terms last only until the next CheckContents call clears the
                    // list.
                    this.foundBlockedTerms = new ArrayList(lines);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    EventLog.WriteEntry("loadFoundBlockedTerms", ex.Message);
                }
                catch (Exception) { }

            }
        }

        public void loadFoundBlockedSites(string path)
        {
            try
            {
                string[] lines = new string[0];
                if (File.Exists(path))
                {
                    lines = File.ReadAllLines(path);
                }

                if (lines != null && lines.Length > 0)
                {

                    // Same read-and-decrypt steps as loadFoundBlockedTerms; a missing file leaves
                    // nothing to decrypt.
                    lines = Encryption.Decrypt(lines);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    EventLog.WriteEntry("loadFoundBlockedSites", ex.Message);
                }
                catch (Exception) { }
            }
        }


        private bool validateBlockedTerms()
        {

            // Comparison ignores case but not surrounding spaces, so a header with trailing blanks
            // fails the check.
            if (this.blockedTerms[0].ToLower() == "bastet blocked terms file")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private bool validateBlockedSites()
        {

            bool result = false;
            foreach (String site in this.blockedSites)
            {
                // Whole-line match ignoring case; the header can be anywhere in the file and stays
                // in the site list afterwards.
                if (site.ToLower() == "bastet blocked sites file")
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        private bool validateFoundBlockedTerms()
        {
            bool result = true;

            return result;
        }


    }
}
