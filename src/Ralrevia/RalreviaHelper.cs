/*
 * Resolves the app's display resources (text constants, image files and sound files) from database
 * tables, and keeps the answers in one lazily built shared instance. The nested Images, Sounds and
 * TextConstants classes are static entry points that forward to the private Instance. Instance
 * trims and upper-cases each name, checks a per-kind dictionary cache, and on a miss queries the
 * current database, preferring rows for the current group (and, for text and images, test) over
 * generic rows with id 0. Text constants and images then fall back to the other installed groups'
 * databases. Image and sound rows are written out as files and their paths cached,
 * RenderEmbededImages swaps image tokens in HTML for file-scheme URLs or base64 data URIs, and
 * text constants expand nested {{{NAME}}} tokens to a fixed depth. ResetMemoization discards the
 * instance, so every cache starts empty on the next access.
 */
using CommonLibrary.FileSystem;
using CommonLibrary.Extensions;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.DataModels.UserDatabase;
using GroundSchool.Core.Unlock;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Group = GroundSchool.Core.DataModels.Group;

namespace GroundSchool.Core.Ralrevia
{
    public class RalreviaHelper
    {
        /// <summary>
        /// Format string that turns a base64 payload into a data URI for an img src. It always
        /// declares image/png, whatever type the stored bytes have. With an empty payload, such as
        /// a missing image, it yields a URI with nothing after the comma.
        /// </summary>
        private static string base64SrcTemplate = "data:image/png;base64,{0}";
        #region local classes
        #region Nested type: IMAGES
        /// <summary>
        /// Row shape for the IMAGES table; its properties line up with the columns that baseSql
        /// selects. GetImageFileName, GetImageName and the base64 lookups all read into this type.
        /// </summary>
        private class ImageListEntry
        {
            public int ID { get; set; }
            /// <summary>
            /// Nullable because the row may carry no group value; filtering on group happens in
            /// SQL, not on this property.
            /// </summary>
            public int? GroupID { get; set; }
            public int? TestID { get; set; }
            public string ImageName { get; set; }
            /// <summary>
            /// Only the extension of this value is used, to choose the type suffix of the file
            /// written to disk; a value without an extension means no file is written.
            /// </summary>
            public string FileName { get; set; }
            /// <summary>
            /// Raw image bytes. When null, nothing is written to disk and the lookup yields an
            /// empty path or empty base64.
            /// </summary>
            public byte[] BinImage { get; set; }
        }
        #endregion
        #region Nested type: TEXTCONST
        /// <summary>
        /// Row shape for the TEXTCONST query in GetEntriesForTextConstantName. Callers read only
        /// ConstValue and LastMod, and only from the first row, which the query's ordering makes
        /// the most specific one.
        /// </summary>
        private class TextConstantListEntry
        {
            public int? GroupID { get; set; }
            public int? TestID { get; set; }
            /// <summary>
            /// May contain {{{NAME}}} tokens, which GetTextConstant expands by looking up the named
            /// constants.
            /// </summary>
            public string ConstValue { get; set; }
            /// <summary>
            /// Passed through unchanged by GetTextConstantLastMod, so a null column reaches
            /// GetLastModOrDefault and selects its default.
            /// </summary>
            public DateTime? LastMod { get; set; }
        }
        #endregion
        #region Nested type: BINARYDATA
        /// <summary>
        /// Row shape for the BINARYDATA query in GetSoundFileName. ImageName holds the sound's
        /// lookup name and becomes the base name of the written file.
        /// </summary>
        private class SoundEntry
        {
            public int ID { get; set; }
            public string ImageName { get; set; }
            public string FileName { get; set; }
            /// <summary>
            /// Raw sound bytes; when null, no file is written and the cached path is empty.
            /// </summary>
            public byte[] BinData { get; set; }
        }
        #endregion
        #endregion
        #region public classes
        /// <summary>
        /// Static access to image lookups. Each named property returns a local file path, not image
        /// data, resolved through GetImageFileName and cached by trimmed upper-case name. CHECKMARK
        /// and a ForName("checkmark") call therefore share one cache entry and one written file.
        /// </summary>
        public class Images
        {
            /// <summary>
            /// Only the first read of a given name reaches the database, the asset folder or the
            /// disk; later reads come from imageFileNameCache until ResetMemoization. An empty
            /// result means the image was found in neither the databases nor the assets, or the
            /// file could not be written.
            /// </summary>
            public static string XF_STACK_WRONG_ARROW => ForName("XF_STACK_WRONG_ARROW");
            public static string XF_STACK_CORRECT_ARROW => ForName("XF_STACK_CORRECT_ARROW");
            public static string CHECKMARK => ForName("checkmark");
            public static string XF_CHECKED => ForName("XF_CHECKED");
            public static string XF_UNCHECKED => ForName("XF_UNCHECKED");
            public static string XF_PARTIALLYCHECKED => ForName("XF_PARTIALLYCHECKED");
            public static string XF_RADIO_OFF => ForName("XF_RADIO_OFF");
            public static string XF_RADIO_ON => ForName("XF_RADIO_ON");
            public static string XF_FLAG_OFF_QUESTION => ForName("XF_FLAG_OFF_QUESTION");
            public static string XF_FLAG_ON_QUESTION => ForName("XF_FLAG_ON_QUESTION");
            public static string XF_END_QUESTION => ForName("XF_END_QUESTION");
            public static string XF_GOTO_MENU_QUESTION => ForName("XF_GOTO_MENU_QUESTION");
            public static string XF_HELP => ForName("XF_HELP");
            public static string XF_LIST_QUESTION => ForName("XF_LIST_QUESTION");
            public static string XF_NEXT_QUESTION => ForName("XF_NEXT_QUESTION");
            public static string XF_PREV_QUESTION => ForName("XF_PREV_QUESTION");
            public static string XF_TAP_REVIEW_QUESTION => ForName("XF_TAP_REVIEW_QUESTION");
            public static string ICON_FOLDER => ForName("icon_folder");
            public static string ICON_GLOBE => ForName("icon_globe");
            public static string ICON_PDF => ForName("icon_pdf");
            public static string ICON_MSWORD => ForName("icon_msWord");
            /// <summary>
            /// The looked-up name is "BOLT", which differs from the property name, so a database
            /// row or asset file for this icon must use that name.
            /// </summary>
            public static string ICON_BOLT => ForName("BOLT");

            #region Public functions
            /// <summary>
            /// Returns the stored IMAGENAME of the row with this id, or an empty string when no row
            /// matches. The result is not cached, so each call runs one query.
            /// </summary>
            public static string NameForId(int id)
            {
                return Instance.GetImageName(id);
            }
            /// <summary>
            /// The name is trimmed and upper-cased before both the cache check and the query, so
            /// callers may pass any casing.
            /// </summary>
            public static string ForName(string name)
            {
                return Instance.GetImageFileName(name);
            }
            /// <summary>
            /// Id lookups bypass the name cache: each call re-reads the row and rewrites its file.
            /// Name and id lookups of the same row build the same file name, absolute id followed
            /// by the upper-case name, so they share one file on disk.
            /// </summary>
            public static string ForId(int id)
            {
                return Instance.GetImageFileName(id);
            }
            /// <summary>
            /// Returns bare base64 without the data: prefix, or an empty string when the row or its
            /// bytes are missing. Nothing is cached and nothing is written to disk.
            /// </summary>
            public static string ToBase64(int id)
            {
                return Instance.GetBase64Image(id);
            }
            /// <summary>
            /// Delegates on entry.Id, so the bytes are re-read from the database rather than taken
            /// from entry. entry must not be null, because its Id is read directly.
            /// </summary>
            public static string ToBase64(Image entry)
            {
                return Instance.GetBase64Image(entry.Id);
            }
            /// <summary>
            /// name must not be null, since it is trimmed before use. Unlike ForName, this lookup
            /// applies no group or test filter and no ordering.
            /// </summary>
            public static string ToBase64(string name)
            {
                return Instance.GetBase64Image(name);
            }
            /// <summary>
            /// An empty schemeName produces inline base64 data URIs. Any other value produces local
            /// file paths passed through ToSchemeUrl with that scheme.
            /// </summary>
            public static string RenderEmbeded(string html, string schemeName = "")
            {
                return Instance.RenderEmbededImages(html, schemeName);
            }
            #endregion
        }

        /// <summary>
        /// Each property yields a local file path for a BINARYDATA row, written on first use and
        /// cached by upper-case name. The path is empty when no row exists, the row has no usable
        /// extension or bytes, or the write fails.
        /// </summary>
        public class Sounds
        {
            public static string APPLAUSE => RalreviaHelper.Instance.GetSoundFileName("APPLAUSE");
            public static string CLAP => RalreviaHelper.Instance.GetSoundFileName("CLAP");
            public static string CORRECT => RalreviaHelper.Instance.GetSoundFileName("CORRECT");
            public static string WRONG => RalreviaHelper.Instance.GetSoundFileName("WRONG");
            public static string PROJCTOR => RalreviaHelper.Instance.GetSoundFileName("PROJCTOR");
            public static string FAVORITE => RalreviaHelper.Instance.GetSoundFileName("FAVORITE");
            public static string AUDIOREVIEW => RalreviaHelper.Instance.GetSoundFileName("AUDIOREVIEW");
        }

        /// <summary>
        /// Static access to text constants. Most properties pass their own name, via nameof or a
        /// literal, to GetTextConstant. Many add a built-in fallback for empty or whitespace
        /// database values, some post-process the value with placeholder replacement, and a few
        /// return fixed text without any lookup.
        /// </summary>
        public class TextConstants
        {
            /// <summary>
            /// These three names are listed in textConstantsIgnoreCache, so each read queries the
            /// database again instead of reusing the cached value.
            /// </summary>
            public static string PASSINGPERCENTAGE => Instance.GetTextConstant("PASSINGPERCENTAGE");
            public static string ALLOWED_MINUTES => Instance.GetTextConstant("ALLOWED_MINUTES");
            public static string NUMBER_OF_QUESTIONS => Instance.GetTextConstant("NUMBER_OF_QUESTIONS");
            /// <summary>
            /// The ?. passes a null value through as null. Every occurrence of document.write, in
            /// any letter case, is removed, so "document.write('x')" becomes "('x')".
            /// </summary>
            public static string TAKING => Instance.GetTextConstant("TAKING")?.ReplaceString("document.write", string.Empty, StringComparison.InvariantCultureIgnoreCase);
            /// <summary>
            /// Picks the about text only when the driving-family flag is set and ABOUTWRITTEN has
            /// content; otherwise it uses TAKING. The result is then rendered with inline base64
            /// images.
            /// </summary>
            public static string TAKINGHTML
            {
                get
                {
                    var result = string.Empty;
                    // The two URL placeholders are replaced before RenderEmbeded runs, because its
                    // <%NAME%> pattern would otherwise treat them as image names. It would then
                    // swap in image data, an empty data URI when no such image exists, instead of
                    // the links.
                    result = (Setting.IsDrivingFamily && !string.IsNullOrEmpty(ABOUTWRITTEN) ? ABOUTTESTHTML : TAKING).Replace("<%CATSURL%>", "http://www.catstest.com").Replace("<%LASERGRADEURL%>", "http://www.lasergrade.com");
                    result = Images.RenderEmbeded(result);

                    return result;
                }
            }
            public static string ABOUTWRITTEN => Instance.GetTextConstant("ABOUTWRITTEN");
            /// <summary>
            /// Returns rendered ABOUTWRITTEN, or, when that is empty, TAKINGHTML rendered a second
            /// time. The second render normally finds no tokens left, since TAKINGHTML already
            /// replaced them.
            /// </summary>
            public static string ABOUTTESTHTML
            {
                get
                {
                    string result = string.Empty;
                    result = ABOUTWRITTEN;
                    // Compares against string.Empty rather than using IsNullOrWhiteSpace, so a
                    // whitespace-only constant counts as content here.
                    if (result != string.Empty)
                    {
                        result = Images.RenderEmbeded(result);
                    }
                    else
                    {
                        // Cannot recurse back: with ABOUTWRITTEN empty, TAKINGHTML chooses TAKING
                        // and never calls ABOUTTESTHTML. ABOUTWRITTEN reads the same cached value
                        // both times.
                        result = TAKINGHTML;
                        if (result != string.Empty)
                            result = Images.RenderEmbeded(result);
                    }

                    return result;

                }
            }

            public static string QUESTION_STACKS_HELP_TITLE => Instance.GetTextConstant("HELP_QuestionStacks-Title");
            /// <summary>
            /// Reads the key HELP_QuestionStacks-Body, which is upper-cased before lookup, and
            /// falls back to the built-in HTML below.
            /// </summary>
            public static string QUESTION_STACKS_HELP_TEXT
            {
                get
                {
                    var result = Instance.GetTextConstant("HELP_QuestionStacks-Body");

                    // Null, empty and whitespace-only values all count as missing here, as in
                    // GetTextOrDefault.
                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = @"'Question Stacks' are a neat feature of this software that help you identify and organize questions to help you make the most of your study time.<P> Think of questions stacks like this:  imagine that you get a stack of index cards, each with one question written on the front and its answer on the back.  You pick up the stack and go through the index cards one by one.  As you go through the cards, you place the cards of the questions that you got correct in a new stack to your right and the ones that you go incorrect in a stack to your left.Now, for example, if you want to review the questions that you just got wrong (and thus need work on), all you need to do is pick up the stack to your left and study just those questions.<P> This is the same general idea behind the 'question stacks' in this software.Specifically:<UL><LI> Each question can be in one of five 'stacks', labeled 1, 2, 3, 4, and 5. <LI> Initially, when you first install the software, all of the questions will be in stack 3, the middle stack.<LI> As you study using the software, questions can be made to move to different stacks:<UL><LI> If you have the auto-move option enabled, questions that you get correct will automatically move to the right.  So, a question in stack 3 that you get correct will move to stack 4.<LI> If you have the autom-move option enabled, questions that you get incorrect will automatically move to the left.  So, a question in stack 2 that you get incorrect will move to stack 1.<LI> It is possible to manually move a question at any time to a given stack simply by clicking on the number of that stack.</UL></UL><P> So, what you will find that over time questions that you get wrong often will migrate to the lower numbered(leftmost) stacks, while questions that you get correct often will migrate to the rightmost stacks.<P> On the screen where you select the chapters / study areas to study, you can also select which stacks to study from.For example, you might at some point decide to turn off stack 5 because you believe that you already know stack 5 questions well enough that you don't need to be asked them any more.  Or, you can choose to study only some subset of stacks at a given session for whatever reason.  How you choose to use the stack feature is up to you.<P>You might notice that there is a little configuration button next to the stacks on the chapter/study area select screen.  This takes you to a page where you can do two things: <UL><LI>You can fine-tune the 'auto - stack' behavior a bit <LI>You can do a number of 'bulk actions' on stacks, such as moving all the questions in a given stack or chapter to another stack. </UL><P>If you take some time to play around with this stack feature, you'll find it to be a quite useful tool to help you minimize your study time!";
                    }

                    return result;
                }
            }

            public static string SUBJECT_AREAS_HELP_TITLE => Instance.GetTextConstant("HELP_SubjectAreas-Title");
            public static string SUBJECT_AREAS_HELP_TEXT => Instance.GetTextConstant("HELP_SubjectAreas-Body").Replace("e_keepAsking_CorrectOnce", "Until I get each question correct once").Replace("e_keepAsking_SeenAll", "Until I've seen each question from the question pool once");

            public static string TRY_NOT_TO_PRESENT_HELP_TITLE => Instance.GetTextConstant("HELP_TryNotToPresent-Title");
            public static string TRY_NOT_TO_PRESENT_HELP_TEXT => Instance.GetTextConstant("HELP_TryNotToPresent-Body");

            public static string REDUCE_SIMILAR_QUESTIONS_TITLE => Instance.GetTextConstant("REDUCE_SIMILAR_QUESTIONS_TITLE");
            public static string REDUCE_SIMILAR_QUESTIONS_TEXT => Instance.GetTextConstant("REDUCE_SIMILAR_QUESTIONS_TEXT");

            public static string SHUFFLE_ANSWERS_HELP_TITLE => Instance.GetTextConstant("HELP_ShuffleAnswers-Title");
            /// <summary>
            /// Replaces three answer-order identifiers with the wording the options screen shows.
            /// None of the tokens is a prefix of another, so the order of the Replace calls does
            /// not change the result.
            /// </summary>
            public static string SHUFFLE_ANSWERS_HELP_TEXT => Instance.GetTextConstant("HELP_ShuffleAnswers-Body").Replace("e_AnsOrder_Default", "keep the answer choices in their default order").Replace("e_AnsOrder_Shuffle", "shuffle the answer choices").Replace("e_AnsOrder_CorrectOnly", "show me the correct answer only (learning mode)");
            public static string SHOW_ANSWERS_HELP_TITLE => Instance.GetTextConstant("HELP_ShowAnswers-Title");
            public static string SHOW_ANSWERS_HELP_TEXT => Instance.GetTextConstant("HELP_ShowAnswers-Body");
            public static string WHY_DISABLED_HELP_TITLE => Instance.GetTextConstant("HELP_WhyDisabled-Title");
            public static string WHY_DISABLED_HELP_TEXT => Instance.GetTextConstant("HELP_WhyDisabled-Body");
            public static string TEST_TIMER_HELP_TITLE => Instance.GetTextConstant("HELP_TestTimer-Title");
            /// <summary>
            /// Fills three tokens from the current session and settings. Hours are minutes / 60.0
            /// formatted with one decimal in the current culture: 150 minutes gives "2.5", 90 gives
            /// "1.5". SessionManager.Current is read without a guard, so a session must exist when
            /// this property is read.
            /// </summary>
            public static string TEST_TIMER_HELP_TEXT => Instance.GetTextConstant("HELP_TestTimer-Body").Replace("e_strTestName", SessionManager.Current.TestName).Replace("e_HoursAllowed", (Setting.AllowedMinutes / 60.0).ToString("f1")).Replace("e_NumQuestions", Setting.NumberOfQuestions.ToString());

            /// <summary>
            /// nameof yields the property's own name, so the database key follows the property if
            /// it is renamed; the key is upper-cased before the lookup.
            /// </summary>
            public static string SIMULATED_TEST_MODE_HELP_TITLE => Instance.GetTextConstant(nameof(SIMULATED_TEST_MODE_HELP_TITLE));

            public static string SIMULATED_TEST_MODE_HELP_TEXT => Instance.GetTextConstant(nameof(SIMULATED_TEST_MODE_HELP_TEXT));

            /// <summary>
            /// Fixed text built from three paragraphs with no database lookup, so TEXTCONST cannot
            /// override it.
            /// </summary>
            public static string FIRST_LEVEL_LIBRARY_DESCRIPTION
            {
                get
                {
                    var result = new StringBuilder();

                    result.Append("<p>This library provides access to documents, web pages, and other information that you may find helpful during and after your training.These documents are not available for reference when you go to take your actual FAA test.</p>");
                    result.Append("<p>Many or all of these documents are provided here via the web.This means that you must have an active Internet connection in order to view them. Even if you have a current connection, from time to time these links may become outdated or be temporarily unavailable. Be sure to update this software regularly to update the library.</p>");
                    result.Append("<p>When appropriate, check the dates/currency of any document you may reference. As much of the content provided here comes from external sources, the creators of this software can not be responsible for errors in the content and cannot guarantee its availability. Please plan accordingly.</p>");

                    return result.ToString();
                }
            }

            /// <summary>
            /// Same lookup-then-fallback steps as GetTextOrDefault, written inline.
            /// </summary>
            public static string OPTION_DOWNLOADPDF_TEXT
            {
                get
                {
                    var result = Instance.GetTextConstant(nameof(OPTION_DOWNLOADPDF_TEXT));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = @"<p>This app contains all the figures that you need to reference while studying in the app itself.  However, some people may find it useful to have a PDF of the figures which they can otherwise view or print out.  Our link provides access to such a PDF document via the internet.</p><p>Please take note: the PDF linked to here may be large and may require significant bandwidth to download and space on your device to store.   Additionally, it may be occasionally unavailable due to server scheduling issues.  Please plan accordingly.  If the PDF is not available for several days, please contact us via our helpdesk to let us know and we'll be happy to look into this issue.</p><p>Again, we stress that this PDF should not normally be needed for most users of this app, but we provide it here as an additional service.</p>";
                    }

                    return result;
                }
            }

            /// <summary>
            /// Reads the key HELP_OPTIONS_OTHER, not the property name, so
            /// ForName("OPTIONS_OTHER_TEXT") reaches the database only through this getter.
            /// </summary>
            public static string OPTIONS_OTHER_TEXT
            {
                get
                {
                    var result = Instance.GetTextConstant("HELP_OPTIONS_OTHER");

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = "<p>Additional settings that you might find useful include:</p><p><ul><li>Sound Playback - provides audio feedback on your answering of questions.</li><li>Grade Immediately - determines whether questions are graded immediately or at the end of the session</li><li>Shuffle Answer Choices - determines whether the answers for you to select from are shuffled or not.\u00A0\u00A0 It's a good idea to shuffle them when possible to prevent you from relying on memorizing the 'order' of the correct answer.\u00A0 Note that the answers for some questions (such as ones containing phrases such as 'all of the above') will not be shuffled, no matter what you choose here.</li></ul></p>";
                    }

                    return result;
                }
            }

            public static string OPTION_SEARCHHELP_TEXT
            {
                get
                {
                    var result = Instance.GetTextConstant(nameof(OPTION_SEARCHHELP_TEXT));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = @"You can narrow down your searches by typing something into the search box. <P>For example, if you type ""rain"" into the search box, the app will display only those questions that have the term ""rain"" in the question, answers, or, if available, the explanation.This is a simple text search, meaning that it will also show any such content with terms such as ""train"" or ""brain"" in them as well. <P>For some but not all of our apps, you can search for question codes or groupings here as well.For example, if your app has a question grouping ""PLT014"", you can type that into the search box to see the questions that relate to this.You can also type in for example ""PLT014 PLT015"" to see questions that relate to two such groupings.Again, this grouping search feature does not apply to all of our apps. <P>Note that the search will only show results that also match the other rules on this option screen and elsewhere that you have selected.For example, if you limit the stacks or chapters via various options, this text search will only look in the chapters / stacks that are ""on."" <P>The X or delete button next to the search box simply clears the search box. ";
                    }

                    return result;
                }
            }

            public static string SUPPRESS_DUPLICATES_HELP_TITLE => Instance.GetTextConstant("HELP_SuppressDuplicates-Title");
            public static string SUPPRESS_DUPLICATES_HELP_TEXT => Instance.GetTextConstant("HELP_SuppressDuplicates-Body");

            public static string QUESTION_SELECTION_HELP_TEXT => Instance.GetTextConstant(nameof(QUESTION_SELECTION_HELP_TEXT));

            public static string TEST_STUDY_MODE_HELP_TEXT => Instance.GetTextConstant(nameof(TEST_STUDY_MODE_HELP_TEXT));
            public static string QUIZ_FEATURES_HELP_TEXT => Instance.GetTextConstant(nameof(QUIZ_FEATURES_HELP_TEXT));

            public static string FIGURE_MANIPULATION_HELP_TITLE => Instance.GetTextConstant(nameof(FIGURE_MANIPULATION_HELP_TITLE));
            public static string FIGURE_MANIPULATION_HELP_TEXT => Instance.GetTextConstant(nameof(FIGURE_MANIPULATION_HELP_TEXT));

            #region SCOREREPORTING
            /// <summary>
            /// Database text under its own name, or the built-in explanation when the stored value
            /// is empty or whitespace.
            /// </summary>
            public static string SCOREREPORTING_WHATISTHIS
            {
                get 
                {
                    var result = Instance.GetTextConstant(nameof(SCOREREPORTING_WHATISTHIS));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = "<p>This score reporting feature of the app is a great way for you or your instructor(CFI, flight school, mechnaic school, mentor, parent, study partner, etc.) to monitor your test preparation progress.</p><p>Basically, after completing study sessions here, you have the option of sending your results to our studyprogress.example system which will organize and analyze your results.Then, you and / or your instructors can log in there to see how you're doing. This system helps make your learning more efficient and focused and gives your instructors the confidence that your study is progressing well. Some instructors may use participation in this sytem as a prerequisite for obtaining an endorsement to take a written test.</p><p>This service is completely FREE though you must be a registered user of the app in order to report scores.There is no cost whatsoever for somebody who is logging in as an instructor, so please use the 'invite' feature to tell your instructor about this!</p>";                        
                    }

                    return result;                
                }
            }

            /// <summary>
            /// Fixed title with no lookup; ForName with this name still tries the database first.
            /// </summary>
            public static string SCOREREPORTING_WHATISTHIS_TITLE => "Score Reporting - studyprogress.example";

            /// <summary>
            /// The stored value wins when present; otherwise a fixed page address is returned.
            /// </summary>
            public static string SCOREREPORTING_PUBLICURL
            {
                get
                {
                    var result = Instance.GetTextConstant(nameof(SCOREREPORTING_PUBLICURL));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = "http://www.testprep.example/script/studystatus.asp";
                    }

                    return result;
                }
            }
            #endregion

            /// <summary>
            /// Builds the classification-code help. The "FAA" family uses ACS_LCS_HELP, with its
            /// built-in default; every other family uses its own stored constant, which may be
            /// empty. The item-name placeholders and up to three example codes are then filled in.
            /// </summary>
            public static string CLASSIFICATION_CODE_HELP_TEXT
            {
                get
                {
                    string result = string.Empty;
                    // Exact, case-sensitive comparison; any other spelling of the family name
                    // takes the else branch.
                    if (Setting.FamilyName == "FAA")
                    {
                        result = ACS_LCS_HELP;
                    }
                    else
                    {
                        result = Instance.GetTextConstant(nameof(CLASSIFICATION_CODE_HELP_TEXT));
                    }
                    // Each token includes its closing %>, so replacing <%ITEM_NAME%> first leaves
                    // <%ITEM_NAMES%> and <%ITEM_NAME_PLURAL%> intact. With the fallback name, the
                    // three become "Classification Code", "Classification Codes" and
                    // "Classification Codes".
                    result = result.Replace("<%ITEM_NAME%>", CLASSIFICATION_CODE_NAME);
                    result = result.Replace("<%ITEM_NAMES%>", CLASSIFICATION_CODE_NAME_PLURAL);
                    result = result.Replace("<%ITEM_NAME_PLURAL%>", CLASSIFICATION_CODE_NAME_PLURAL);

                    // Fills only the first three <%LIST_ITEM%> placeholders, left to right, with
                    // the first three codes in the order GetAvailableList returns them. With codes
                    // A, B, C, D, the text reads A, B, C. With fewer than three codes, none are
                    // filled and the placeholders stay in the text.
                    var smCodes = SubjectMatterCode.GetAvailableList();
                    if (smCodes.Length >= 3)
                    {
                        for (int i = 0; i <= 2; i++)
                        {
                            result = result.ReplaceFirstOccurrance("<%LIST_ITEM%>", smCodes[i].Code);
                        }
                    }

                    return result;
                }
            }

            /// <summary>
            /// The stored name wins; only when it is null or empty does the family decide the
            /// fallback. A whitespace-only stored value is kept as is.
            /// </summary>
            public static string CLASSIFICATION_CODE_NAME
            {
                get
                {
                    var result = Instance.GetTextConstant(nameof(CLASSIFICATION_CODE_NAME));
                    if (string.IsNullOrEmpty(result))
                    {
                        if (Setting.FamilyName == "FAA")
                        {
                            result = "Learning Statement Code";
                        }
                        else
                        {
                            result = "Classification Code";
                        }
                    }
                    return result;
                }
            }

            /// <summary>
            /// Uses the literal default only when the database has no non-whitespace value under
            /// this name.
            /// </summary>
            public static string ACS_LCS_HELP => GetTextOrDefault(nameof(ACS_LCS_HELP), "ACS/LSC help");

            /// <summary>
            /// Appends a bare "s", so "Learning Statement Code" becomes "Learning Statement Codes";
            /// a stored name needs a regular plural for this to read correctly.
            /// </summary>
            public static string CLASSIFICATION_CODE_NAME_PLURAL => CLASSIFICATION_CODE_NAME + "s";

            /// <summary>
            /// Private, so ForName's reflection fallback, which looks only for public properties,
            /// never reaches it.
            /// </summary>
            static string FAA_CLASSIFICATION_CODE_DESCRIPTION => Instance.GetTextConstant(nameof(FAA_CLASSIFICATION_CODE_DESCRIPTION));

            #region Main Menu Items
            /// <summary>
            /// Titles for the main menu entries; their names appear as the second field of the
            /// lines in MAIN_MENU_STRUCTURE.
            /// </summary>
            public static string PREPARE_TO_TEST_TITLE => Instance.GetTextConstant(nameof(PREPARE_TO_TEST_TITLE));
            public static string LOAD_SESSION_TITLE => Instance.GetTextConstant(nameof(LOAD_SESSION_TITLE));
            public static string CHECK_FOR_UPDATES_TITLE => Instance.GetTextConstant(nameof(CHECK_FOR_UPDATES_TITLE));
            public static string ABOUT_TEST_TITLE => Instance.GetTextConstant(nameof(ABOUT_TEST_TITLE));
            public static string AVIATION_LIBRARY_TITLE => Instance.GetTextConstant(nameof(AVIATION_LIBRARY_TITLE));
            public static string UNLOCKING_THIS_SOFTWARE_TITLE => Instance.GetTextConstant(nameof(UNLOCKING_THIS_SOFTWARE_TITLE));

            public static string EXPLANATION_TITLE => Instance.GetTextConstant(nameof(EXPLANATION_TITLE));
            public static string EXPLANATION_UNGRADED_MESSAGE => Instance.GetTextConstant(nameof(EXPLANATION_UNGRADED_MESSAGE));

            public static string CATS_HELP_TITLE => Instance.GetTextConstant(nameof(CATS_HELP_TITLE));
            public static string CATS_HELP_TEXT => Instance.GetTextConstant(nameof(CATS_HELP_TEXT));

            public static string LASERGRADE_HELP_TITLE => Instance.GetTextConstant(nameof(LASERGRADE_HELP_TITLE));
            public static string LASERGRADE_HELP_TEXT => Instance.GetTextConstant(nameof(LASERGRADE_HELP_TEXT));
            #endregion Main Menu Items

            /// <summary>
            /// Plain lookups with no fallback: an empty string comes back when the database has no
            /// row.
            /// </summary>
            public static string NOT_VALID_CONFETTI_ALERT => Instance.GetTextConstant(nameof(NOT_VALID_CONFETTI_ALERT));

            #region Unlock codes sceen

            /// <summary>
            /// Unlock-screen texts come only from the database, with no built-in fallback.
            /// </summary>
            public static string DEMO_MODE_TITLE => Instance.GetTextConstant(nameof(DEMO_MODE_TITLE));
            public static string DEMO_MODE_TEXT => Instance.GetTextConstant(nameof(DEMO_MODE_TEXT));
            public static string BUY_NOW_TITLE => Instance.GetTextConstant(nameof(BUY_NOW_TITLE));
            public static string ACTIVATE_SOFTWARE_TITLE => Instance.GetTextConstant(nameof(ACTIVATE_SOFTWARE_TITLE));
            public static string LOST_CODE_TITLE => Instance.GetTextConstant(nameof(LOST_CODE_TITLE));
            public static string UNLOCK_ANOTHER_TEST_TITLE => Instance.GetTextConstant(nameof(UNLOCK_ANOTHER_TEST_TITLE));
            public static string UNLOCK_ANOTHER_TEST_TEXT => Instance.GetTextConstant(nameof(UNLOCK_ANOTHER_TEST_TEXT));
            public static string UNLOCK_SUCCESS_TITLE => Instance.GetTextConstant(nameof(UNLOCK_SUCCESS_TITLE));
            public static string UNLOCK_SUCCESS_TEXT => Instance.GetTextConstant(nameof(UNLOCK_SUCCESS_TEXT));
            public static string LICENCE_INFO_TITLE => Instance.GetTextConstant(nameof(LICENCE_INFO_TITLE));
            public static string LICENCE_INFO_TEXT => Instance.GetTextConstant(nameof(LICENCE_INFO_TEXT));
            public static string BACKUP_UNLOCK_CODE_TEXT => Instance.GetTextConstant(nameof(BACKUP_UNLOCK_CODE_TEXT));
            public static string AUTOMATIC_UNLOCK_ERROR_TEXT => Instance.GetTextConstant(nameof(AUTOMATIC_UNLOCK_ERROR_TEXT));
            public static string AUTOMATIC_UNLOCK_ERROR_TITLE => Instance.GetTextConstant(nameof(AUTOMATIC_UNLOCK_ERROR_TITLE));
            public static string MANUAL_ACTIVATION_ALERT => Instance.GetTextConstant(nameof(MANUAL_ACTIVATION_ALERT));
            public static string MANUAL_ACTIVATION_TITLE => Instance.GetTextConstant(nameof(MANUAL_ACTIVATION_TITLE));
            public static string MANUAL_ACTIVATION_TEXT => Instance.GetTextConstant(nameof(MANUAL_ACTIVATION_TEXT));
            public static string LOST_UNLOCK_CODE_TITLE => Instance.GetTextConstant(nameof(LOST_UNLOCK_CODE_TITLE));
            public static string LOST_UNLOCK_CODE_TEXT => Instance.GetTextConstant(nameof(LOST_UNLOCK_CODE_TEXT));

            /// <summary>
            /// Web addresses come only from TEXTCONST; they are empty when no row exists, since
            /// there is no literal fallback.
            /// </summary>
            public static string WEB_UNLOCK_URL => Instance.GetTextConstant(nameof(WEB_UNLOCK_URL));
            public static string ORDER_URL => Instance.GetTextConstant(nameof(ORDER_URL));
            public static string HELPDESK_URL => Instance.GetTextConstant(nameof(HELPDESK_URL));

            public static string BUY_NOW_URL => Instance.GetTextConstant(nameof(BUY_NOW_URL));
            /// <summary>
            /// Chosen by the family flag instead of looked up, so the database cannot override it.
            /// </summary>
            public static string BUY_AUDIO_URL => Setting.Is5X5Family ? "http://www.radioexam.example/audio/" : "http://www.testprep.example/products/groundschool/audio/selectgroup.asp";
            public static string CONFETTI_URL => Instance.GetTextConstant(nameof(CONFETTI_URL));
            #endregion

            #region Demo mode screen
            /// <summary>
            /// Replaces {{TestName}} with the current session's test name. Double braces do not
            /// match the triple-brace pattern GetTextConstant expands, so the token survives the
            /// lookup and reaches this Replace.
            /// </summary>
            public static string DIFFERENT_TEST_DEMO_MESSAGE => Instance.GetTextConstant(nameof(DIFFERENT_TEST_DEMO_MESSAGE)).Replace("{{TestName}}", SessionManager.Current.TestName);
            public static string QUESTION_LOOKUP_DEMO_MESSAGE => Instance.GetTextConstant(nameof(QUESTION_LOOKUP_DEMO_MESSAGE));
            public static string MY_QUESTIONS_DEMO_MESSAGE => Instance.GetTextConstant(nameof(MY_QUESTIONS_DEMO_MESSAGE));
            public static string CATS_LASEGRADE_DEMO_MESSAGE => Instance.GetTextConstant(nameof(CATS_LASEGRADE_DEMO_MESSAGE));
            public static string BUY_AUDIO_THANKS_TEXT => Instance.GetTextConstant(nameof(BUY_AUDIO_THANKS_TEXT));
            public static string BUY_AUDIO_THANKS_TITLE => Instance.GetTextConstant(nameof(BUY_AUDIO_THANKS_TITLE));
            #endregion

            #region Questions Sceen
            /// <summary>
            /// Recomputed on every read, using the group in settings.
            /// </summary>
            public static string TICKER_TEXT => GetTickerText();

            /// <summary>
            /// Builds the scrolling licence or demo notice for a group. An unlocked group shows the
            /// licensee's details; otherwise the wording depends on whether any other group is
            /// unlocked.
            /// </summary>
            public static string GetTickerText(int? groupId = null)
            {
                // A null argument falls back to the group in settings.
                groupId = groupId ?? Setting.GroupId;

                string theTickeText = string.Empty;

                // With a site license and a logged-in site user, name and email come from
                // User.Current, and are null when there is no current user. Otherwise they come
                // from the unlock record's user. Address and phone always come from the unlock
                // record's user.
                var fullName = UnlockManager.Instance.IsSiteLicense && UserSetting.IsSiteLicenseLoggedIn ? User.Current?.FullName : UnlockManager.User.FullName;
                var userEmail = UnlockManager.Instance.IsSiteLicense && UserSetting.IsSiteLicenseLoggedIn ? User.Current?.Email : UnlockManager.User.Email; 

                // The cast requires a value; after the fallback above, groupId is null only if the
                // settings value is null too.
                if (UnlockManager.Instance.IsGroupUnlocked((int)groupId))
                {
                    theTickeText = $"This app is licensed for the EXCLUSIVE, PERSONAL use of {fullName} - {UnlockManager.User.Address} - {UnlockManager.User.Phone} - {userEmail}. Use by other persons is not permitted under the license under which this app was sold.";
                }
                else
                {
                    // Not unlocked for this group: the text differs depending on whether the user
                    // has activated at least one other group.
                    if (UnlockManager.Instance.IsAtLeastOneGroupUnlocked)
                    {
                        theTickeText = $"Thank you, {fullName}, for using this app! You have currently activated another learning title in this app family. However, you have not yet activated the particular title which you are now using in DEMO MODE. While in DEMO MODE, you have access to only about 5 % of the test content. <span class='scroll-activate'>Click here to unlock access to this title now.</span>";
                    }
                    else
                    {
                        theTickeText = $"Thank you for trying out our app! This app is currently in DEMO MODE where you have access to only about 5 % of the total content. <span class='scroll-activate'> Click here to activate / unlock this app now.</span> You can be studying using the full content for the title of your choice in moments! Activation is inexpensive, secure, and immediate. ";
                    }
                }

                return theTickeText;
            }

            /// <summary>
            /// Plain lookups that return empty when no row exists.
            /// </summary>
            public static string DEMO_MODE_WARNING => Instance.GetTextConstant(nameof(DEMO_MODE_WARNING));
            public static string DEMO_MODE_WARNING_2 => Instance.GetTextConstant(nameof(DEMO_MODE_WARNING_2));
            #endregion

            #region Demoscreen (from XF App)
            /// <summary>
            /// Plain lookups for the demo screen; empty when no row exists.
            /// </summary>
            public static string DEMO_SCREEN_TITLE => Instance.GetTextConstant(nameof(DEMO_SCREEN_TITLE));
            public static string DEMO_SCREEN_TITLE2 => Instance.GetTextConstant(nameof(DEMO_SCREEN_TITLE2));
            public static string DEMO_SCREEN_TITLE3 => Instance.GetTextConstant(nameof(DEMO_SCREEN_TITLE3));
            public static string DEMO_SCREEN_DESCRIPTION => Instance.GetTextConstant(nameof(DEMO_SCREEN_DESCRIPTION));
            /// <summary>
            /// Splits the stored list into lines. "\r\n" is listed before "\n", so a Windows line
            /// break is consumed as one separator instead of leaving a stray "\r".
            /// StringSplitOptions.None keeps empty lines, and an empty constant yields a
            /// one-element array holding an empty string.
            /// </summary>
            public static string[] DEMO_SCREEN_FEATURE_LIST => Instance.GetTextConstant(nameof(DEMO_SCREEN_FEATURE_LIST)).Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
            #endregion

            #region Available groups
            /// <summary>
            /// Splits on '|' and drops the exact entry "CPV": "PVT|CPV|IRA" gives ["PVT", "IRA"].
            /// An empty constant gives one empty string, which is kept because it is not "CPV".
            /// </summary>
            public static string[] AVAILABLE_GROUPS => Instance.GetTextConstant("AVAIL_GROUPS").Split('|').Where(x => x != "CPV").ToArray();
            public static string EXPLANATION_QUESTION_CODE_LABEL => Instance.GetTextConstant(nameof(EXPLANATION_QUESTION_CODE_LABEL));
            public static string EXPLANATION_CLASSIFICATION_CODE_LABEL => Instance.GetTextConstant(nameof(EXPLANATION_CLASSIFICATION_CODE_LABEL));
            public static string EXPLANATION_QUESTION_ID_LABEL => Instance.GetTextConstant(nameof(EXPLANATION_QUESTION_ID_LABEL));
            #endregion

            #region Alert messages
            /// <summary>
            /// Alert texts from here on are plain lookups unless the getter shows a fallback.
            /// </summary>
            public static string UPDATE_SUCCESSFULL => Instance.GetTextConstant(nameof(UPDATE_SUCCESSFULL));
            public static string DATA_IS_UPTODATE => Instance.GetTextConstant(nameof(DATA_IS_UPTODATE));
            public static string TEST_GROUP_SUCCESFULLY_INSTALLED => Instance.GetTextConstant(nameof(TEST_GROUP_SUCCESFULLY_INSTALLED));
            public static string PRINT_EMPTY_FIGURES_LIST_WARNING => Instance.GetTextConstant(nameof(PRINT_EMPTY_FIGURES_LIST_WARNING));

            public static string ANY_QUESTION_AVAILABLE_WARNING => Instance.GetTextConstant(nameof(ANY_QUESTION_AVAILABLE_WARNING));
            public static string SELECT_ALL_AVAILABLE_QUESTIONS => Instance.GetTextConstant(nameof(SELECT_ALL_AVAILABLE_QUESTIONS));
            public static string RETURN_TO_SELECTION_SCREEN => Instance.GetTextConstant(nameof(RETURN_TO_SELECTION_SCREEN));
            public static string AT_LEAST_ONE_QUESTION_UNANSWERED_WARNING => Instance.GetTextConstant(nameof(AT_LEAST_ONE_QUESTION_UNANSWERED_WARNING));

            public static string EMULATION_MODES_NOT_AVAILABLE_IN_DEMO_WARNING => Instance.GetTextConstant(nameof(EMULATION_MODES_NOT_AVAILABLE_IN_DEMO_WARNING));
            public static string EMULATION_MODES_NOT_AVAILABLE_IN_REVIEW_WARNING => Instance.GetTextConstant(nameof(EMULATION_MODES_NOT_AVAILABLE_IN_REVIEW_WARNING));

            public static string REPORT_TEST_RESULT => Instance.GetTextConstant(nameof(REPORT_TEST_RESULT));
            public static string RESULTS_SUCCESSFULLY_UPLOADED => Instance.GetTextConstant(nameof(RESULTS_SUCCESSFULLY_UPLOADED));
            public static string RESULTS_UNKNOWN_ERROR => Instance.GetTextConstant(nameof(RESULTS_UNKNOWN_ERROR));
            public static string CHECK_CREDENTIALS_WARNING => Instance.GetTextConstant(nameof(CHECK_CREDENTIALS_WARNING));

            public static string SESSION_SUCCESSFULLY_SAVED => Instance.GetTextConstant(nameof(SESSION_SUCCESSFULLY_SAVED));

            public static string PERFORM_UPDATE_BEFORE_LISTENING => Instance.GetTextConstant(nameof(PERFORM_UPDATE_BEFORE_LISTENING));
            public static string NO_QUESTIONS_FOR_CURRENT_SETTINGS => Instance.GetTextConstant(nameof(NO_QUESTIONS_FOR_CURRENT_SETTINGS));
            public static string REDOWNLOAD_ALL => Instance.GetTextConstant(nameof(REDOWNLOAD_ALL));
            public static string LEARNING_CONTENT_FOR_GROUP_IS_INSTALLED => Instance.GetTextConstant(nameof(LEARNING_CONTENT_FOR_GROUP_IS_INSTALLED));
            public static string LEARNING_CONTENT_FOR_GROUP_IS_NOT_INSTALLED => Instance.GetTextConstant(nameof(LEARNING_CONTENT_FOR_GROUP_IS_NOT_INSTALLED));
            public static string LEARNING_CONTENT_FOR_GROUP_IS_NOT_INSTALLED2 => Instance.GetTextConstant(nameof(LEARNING_CONTENT_FOR_GROUP_IS_NOT_INSTALLED2));

            public static string AUDIO_ENABLED => Instance.GetTextConstant(nameof(AUDIO_ENABLED));
            /// <summary>
            /// Split on '|'; ToArray copies the array Split already returned. An empty constant
            /// yields one empty string rather than an empty array.
            /// </summary>
            public static string[] AUDIO_FREE_GROUPS => Instance.GetTextConstant(nameof(AUDIO_FREE_GROUPS)).Split('|').ToArray();
            public static string LEARNING_BY_LISTENING_FREE_MESSAGE => Instance.GetTextConstant(nameof(LEARNING_BY_LISTENING_FREE_MESSAGE));

            public static string UPDATE_INSTRUCTIONS => Instance.GetTextConstant(nameof(UPDATE_INSTRUCTIONS));
            public static string ACCESS_AUDIO_MESSAGE => Instance.GetTextConstant(nameof(ACCESS_AUDIO_MESSAGE));
            public static string UPDATE_CONFIRMATION_MESSAGE => Instance.GetTextConstant(nameof(UPDATE_CONFIRMATION_MESSAGE));
            /// <summary>
            /// Reads the key NEW_VESION_AVAILABLE_MESSAGE, which differs from the property name; a
            /// stored row must use that exact key.
            /// </summary>
            public static string NEW_VERSION_AVAILABLE_MESSAGE => Instance.GetTextConstant("NEW_VESION_AVAILABLE_MESSAGE");
            /// <summary>
            /// The fallback keeps a &lt;%GROUP_NAME%&gt; placeholder that this getter does not
            /// fill. AppendLine ends each paragraph with Environment.NewLine.
            /// </summary>
            public static string UPDATES_AVAILABLE_MESSAGE
            {
                get
                {
                    var text = Instance.GetTextConstant(nameof(UPDATES_AVAILABLE_MESSAGE));

                    if (string.IsNullOrWhiteSpace(text))
                    {
                        text = new StringBuilder()
                        .AppendLine("<p> Updates to <%GROUP_NAME%> are available.</p>")
                        .AppendLine("<p> Do you want to check for, download, and install available updates now ?</p>")
                        .ToString();
                    }

                    return text;
                }
            }

            /// <summary>
            /// Fixed address with no lookup.
            /// </summary>
            public static string SINGNOFF_URL => @"http://www.testprep.example/script/signoff.asp";
            /// <summary>
            /// nameof on a qualified member yields only its last identifier, so the key is
            /// SIGNOFF_MODE_CHAPTERS_ALERT, the same as nameof(SIGNOFF_MODE_CHAPTERS_ALERT).
            /// </summary>
            public static string SIGNOFF_MODE_CHAPTERS_ALERT
            {
                get
                {
                    string result = Instance.GetTextConstant(nameof(RalreviaHelper.TextConstants.SIGNOFF_MODE_CHAPTERS_ALERT));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = @"In order to enable signoff mode, you must have all of the available subject areas selected.  To do this, go back a screen, click on 'Select All' (subject areas), return to this screen, and click the 'Instructor Signoff Mode' button again.";
                    }

                    return result;
                }
            }

            /// <summary>
            /// Same lookup-then-fallback steps as the chapters alert, under this property's own
            /// name.
            /// </summary>
            public static string SIGNOFF_MODE_STACKS_ALERT
            {
                get
                {
                    string result = Instance.GetTextConstant(nameof(RalreviaHelper.TextConstants.SIGNOFF_MODE_STACKS_ALERT));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = @"Signoff Mode is not available when you have less than all of the 'question stacks' enabled. To enable signoff mode, go back a screen and make sure that all the stack boxes 1 through 5 are selected and then return to this screen and press the signoff button again.";
                    }

                    return result;
                }
            }

            /// <summary>
            /// The doubled quotes in the verbatim string produce single literal quote characters in
            /// the text.
            /// </summary>
            public static string SIGNOFF_MODE_FIGURES_ALERT
            {
                get
                {
                    string result = Instance.GetTextConstant(nameof(RalreviaHelper.TextConstants.SIGNOFF_MODE_FIGURES_ALERT));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = @"Signoff Mode is not available when you have selected questions without reference figures. To enable signoff mode, go back a screen and unselect checkbox that says ""Don't ask questions that refer to figures"".";
                    }

                    return result;
                }
            }

            /// <summary>
            /// Stored HTML wins; otherwise the two-paragraph fallback is returned.
            /// </summary>
            public static string SIGNOFF_MODE_ENABLED_MESSAGE
            {
                get
                {
                    string result = Instance.GetTextConstant(nameof(RalreviaHelper.TextConstants.SIGNOFF_MODE_ENABLED_MESSAGE));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = @"<p> The software is now configured in signoff mode.  Changing any of the available options will turn off signoff mode. It is important that you read and understand the document linked to when you click on 'More Info' in the instructor signoff box before continuing as signoff service is not available for all tests and there may be additional fees involved for this service. </p><p>When you click 'next,' you will be taken to the testing screen where you will, in effect, take a simulated test. When you proceed in signoff mode, you must NOT use any materials that will not be available to you on the actual test. So--no textbooks or looking up answers! By proceeding in signoff mode, you certify in a legally binding way that you are the person seeking a signoff and that you will honestly, solitarily do the simulated test in the time allotted without use of materials, references, or help unavailable in the actual knowledge test. </p> ";
                    }

                    return result;
                }
            }

            /// <summary>
            /// Same inline fallback steps; the doubled quotes are literal quote characters.
            /// </summary>
            public static string UNLOCK_AUDIO_REMINDER
            {
                get
                {
                    var result = Instance.GetTextConstant(nameof(RalreviaHelper.TextConstants.UNLOCK_AUDIO_REMINDER));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = @"Turbocharge you study effectiveness by clicking on ""Audio"" above to purchase(or to learn more about) the Learning by Listening audio review mode inside this app.";
                    }

                    return result;
                }
            }

            /// <summary>
            /// Help text for saving sessions locally or to the cloud; the literal applies only when
            /// the stored value is empty or whitespace.
            /// </summary>
            public static string SYNC_SESSIONS_HELP_TEXT
            {
                get
                {
                    var result = Instance.GetTextConstant(nameof(RalreviaHelper.TextConstants.SYNC_SESSIONS_HELP_TEXT));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = @"You can save and load sessions either to this local device or to our internet cloud servers. The advantage of saving them to the cloud is that you can then load the sessions from other compatible devices on which you have this app running.  On some devices, you may need to register for a free account to load / save your sessions via the cloud. Our cloud servers may not be available all the time; please plan accordingly.";
                    }

                    return result;
                }
            }

            /// <summary>
            /// Short confirmation with the same fallback rule.
            /// </summary>
            public static string DELETE_SESSION_CONFIRMATION
            {
                get
                {
                    var result = Instance.GetTextConstant(nameof(RalreviaHelper.TextConstants.DELETE_SESSION_CONFIRMATION));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = @"Are you sure you want to delete this saved session?";
                    }

                    return result;
                }
            }
            /// <summary>
            /// Stored value or the literal below, chosen by IsNullOrWhiteSpace.
            /// </summary>
            public static string ALTERNATIVE_DOWNLOAD_CLOUD
            {
                get
                {
                    var result = Instance.GetTextConstant(nameof(RalreviaHelper.TextConstants.ALTERNATIVE_DOWNLOAD_CLOUD));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = @"If the above ""progressive"" updates don't work for you or in the unusual circumstance where the data you have downloaded seems to be not correct (such as the wrong images showing up in places),  please try this alternative update method.";
                    }

                    return result;
                }
            }
            /// <summary>
            /// The fallback carries a span with class alternative-update-label, so it is HTML, not
            /// plain text.
            /// </summary>
            public static string ALTERNATIVE_DOWNLOAD_CHECKBOX
            {
                get
                {
                    var result = Instance.GetTextConstant(nameof(RalreviaHelper.TextConstants.ALTERNATIVE_DOWNLOAD_CHECKBOX));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = @"<span class='alternative-update-label'>Use Alternative Update Method</span> (note: larger/longer download sizes/times)";
                    }

                    return result;
                }
            }

            /// <summary>
            /// Same fallback rule; the text is used when cloud sessions are not available in demo
            /// mode.
            /// </summary>
            public static string CLOUD_SESSION_DEMO_MESSAGE
            {
                get
                {
                    var result = Instance.GetTextConstant(nameof(RalreviaHelper.TextConstants.CLOUD_SESSION_DEMO_MESSAGE));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = @"Thank you for checking out our app!  This app allows you to save sessions to our internet (cloud) servers. So that can load and resume them on different devices.  However, this feature is not available in demo mode.";
                    }

                    return result;
                }
            }

            /// <summary>
            /// Same fallback rule.
            /// </summary>
            public static string CLOUD_SESSION_USER_CREDENTIALS
            {
                get
                {
                    var result = Instance.GetTextConstant(nameof(RalreviaHelper.TextConstants.CLOUD_SESSION_USER_CREDENTIALS));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = @"In order to load or save sessions to our internet cloud for potential use on other devices, it's required that you identify yourself to the system.   Please register your details in order to enable this functionality.";
                    }

                    return result;
                }
            }

            /// <summary>
            /// Same fallback rule.
            /// </summary>
            public static string CLOUD_REACHABILITY_MESSAGE
            {
                get
                {
                    var result = Instance.GetTextConstant(nameof(RalreviaHelper.TextConstants.CLOUD_REACHABILITY_MESSAGE));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = @"Unfortunately, I was not able to reach the cloud servers.  Please check your internet connection.  If you're sure this device is connected to the internet, you may have a firewall or other security mechanisms preventing our app from seeing the web. Finally, occasionally our cloud servers may be down briefly for maintenance. Please try again a bit later if you think this is the case.  However, by far the most likely reason that you are seeing this message is that you are not currently connected to the internet.";
                    }

                    return result;
                }
            }

            /// <summary>
            /// Same fallback rule.
            /// </summary>
            public static string CLOUD_SESSION_IS_NOT_AVAILABLE
            {
                get
                {
                    var result = Instance.GetTextConstant(nameof(RalreviaHelper.TextConstants.CLOUD_SESSION_IS_NOT_AVAILABLE));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = @"Unfortunately, I was unable to find the requested cloud session on our internet servers. This is an unusual error and we do apologize, but it seems that this session is not available and cannot be recovered.";
                    }

                    return result;
                }
            }

            /// <summary>
            /// Same fallback rule.
            /// </summary>
            public static string CLOUD_SYNC_ERROR
            {
                get
                {
                    var result = Instance.GetTextConstant(nameof(RalreviaHelper.TextConstants.CLOUD_SYNC_ERROR));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = @"Unfortunately, I'm unable to synchronize your cloud sessions due to a permission issue on this device.  You may have 'security' or other apps interfering with the normal operation of this app.   Please check this and try again.  This is a highly unusual error and unlikely one that our support team will be able to help you with as it will be highly specific to your device.";
                    }

                    return result;
                }
            }

            /// <summary>
            /// Same fallback rule.
            /// </summary>
            public static string SESSION_WITHOUT_QUESTIONS
            {
                get
                {
                    var result = Instance.GetTextConstant(nameof(RalreviaHelper.TextConstants.SESSION_WITHOUT_QUESTIONS));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = @"Sorry, but this session has no currently active questions.";
                    }

                    return result;
                }
            }

            /// <summary>
            /// These three are fixed strings with no database lookup, so TEXTCONST cannot override
            /// them.
            /// </summary>
            public static string LEARNING_CONTENT_IS_NOT_INSTALLED => "The learning content for this title is not yet installed on this device.";
            public static string CLOUD_SESSIONS_CREDENTIALS_HELP => @"There is no charge to get an account to load and save to our internet cloud servers.  However, please be aware that at times the servers may be temporarily unavailable. Please plan accordingly.";
            public static string TRACK_PROGRESS_CREDENTIALS_HELP => @"A free Raldavia cloud account is required to track and share your progress. Please note that Raldavia cloud servers may occasionally be unavailable. Please plan accordingly.";

            /// <summary>
            /// Long HTML help for the progress charts; the stored value replaces it entirely when
            /// present.
            /// </summary>
            public static string PROGRESS_GRAPH_HELP_TEXT
            {
                get
                {
                    var result = Instance.GetTextConstant(nameof(RalreviaHelper.TextConstants.PROGRESS_GRAPH_HELP_TEXT));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = @"The series of graphs and charts here allow you to get a sense of your progress towards your study objectives. Think of them as tools to be used judiciously rather than as absolute metrics. In other words, use them as a general guide, NOT as a guarantee of your progress. <P>A number of readiness indicators are provided.  The two most useful may be your overall moving average question scores and records on simulated exams as, if you're studying using the entire question set, both can give a reasonably good picture as to how your study is progressing. However, it's important that you really do study the whole question set or you can get a skewed impression of how you are doing. <P>You might see green, yellow, and red status indicators next to lists of chapters or study areas here. These are intended to give you a very high - level ""at a glance"" sort of picture as to your study progress in those areas. While of course to be truly ready for an exam you should have most or all of the study areas in the 'green', it's perfectly normal for a quite well prepared student to have one or more in the yellow or red at times. <P>Please note that these study status tools assume that you have studied recently; because people retain knowledge differently and for different lengths of time, this app makes no attempt to consider the 'age' of your study sessions. Obviously, even if you were perfectly prepared 2 years ago, you probably aren't now if you haven't studied since. <P>With regards to your progress on various chapters, remember that not all chapters have the same number of questions.If a given test only have 2 study areas -one with 2 questions and one with 2000, you certainly wouldn't be 'half way done studying' if you consistently managed to get a 100% on the chapter with 2 questions! <P>The ""smoothed averages"" you see are ways that the system computes your progress over time and attempts to ""smooth out"" anomalies caused by good and bad luck and guessing.This requires that you study for a while before the system can produce useful data that might not accidentally lull you into a false sense of security. <P>There is no 'magic bullet' or 'single answer' to student readiness. In theory, some people can see a question once and be ready for it and all of its similar variants instantly while another person might require several hundred interactions with that sort of question before they really 'get it.'   This is why we can't really predict when you are truly ready. In general, however, we believe that when you can consistently score well above the minimum passing rates over the full question set under actual test time limits and actual test conditions(such as not using your books if your test does not allow it), then you'll most likely be ready to sit the real test.";
                    }

                    return result;
                }
            }

            /// <summary>
            /// The fallback repeats the later paragraphs of PROGRESS_GRAPH_HELP_TEXT; the two
            /// constants are stored and overridden independently.
            /// </summary>
            public static string PROGRESS_CHAPTER_HELP_TEXT
            {
                get
                {
                    var result = Instance.GetTextConstant(nameof(RalreviaHelper.TextConstants.PROGRESS_CHAPTER_HELP_TEXT));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = @"You might see green, yellow, and red status indicators next to lists of chapters or study areas here. These are intended to give you a very high - level ""at a glance"" sort of picture as to your study progress in those areas. While of course to be truly ready for an exam you should have most or all of the study areas in the 'green', it's perfectly normal for a quite well prepared student to have one or more in the yellow or red at times. <P>Please note that these study status tools assume that you have studied recently; because people retain knowledge differently and for different lengths of time, this app makes no attempt to consider the 'age' of your study sessions. Obviously, even if you were perfectly prepared 2 years ago, you probably aren't now if you haven't studied since. <P>With regards to your progress on various chapters, remember that not all chapters have the same number of questions.If a given test only have 2 study areas -one with 2 questions and one with 2000, you certainly wouldn't be 'half way done studying' if you consistently managed to get a 100% on the chapter with 2 questions! <P>The ""smoothed averages"" you see are ways that the system computes your progress over time and attempts to ""smooth out"" anomalies caused by good and bad luck and guessing.This requires that you study for a while before the system can produce useful data that might not accidentally lull you into a false sense of security. <P>There is no 'magic bullet' or 'single answer' to student readiness. In theory, some people can see a question once and be ready for it and all of its similar variants instantly while another person might require several hundred interactions with that sort of question before they really 'get it.'   This is why we can't really predict when you are truly ready. In general, however, we believe that when you can consistently score well above the minimum passing rates over the full question set under actual test time limits and actual test conditions(such as not using your books if your test does not allow it), then you'll most likely be ready to sit the real test.";
                    }

                    return result;
                }
            }

            /// <summary>
            /// Same fallback rule.
            /// </summary>
            public static string SITE_LICENSE_VERSION_REQUIRE_INTERNET
            {
                get
                {
                    var result = Instance.GetTextConstant(nameof(RalreviaHelper.TextConstants.SITE_LICENSE_VERSION_REQUIRE_INTERNET));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = "Site licence version require internet.";
                    }

                    return result;
                }
            }

            /// <summary>
            /// Fixed text with no lookup.
            /// </summary>
            public static string APP_PURCHASED => "The purchase is successful";
            /// <summary>
            /// The default contains a literal line feed between its two sentences.
            /// </summary>
            public static string AUDIO_REVIEW_PURCHASED => GetTextOrDefault(nameof(AUDIO_REVIEW_PURCHASED), "Audio Review purchased successfully!\nGoing back to Options screen ...");
            public static string AUDIO_REVIEW_RESTORED => GetTextOrDefault(nameof(AUDIO_REVIEW_RESTORED), "Audio Review purchase restored successfully!\nGoing back to Options screen ...");
            /// <summary>
            /// The stored title wins; otherwise "INFO".
            /// </summary>
            public static string MORE_INFO_FOR_BUY_AUDIO_TITLE
            {
                get
                {
                    var result = Instance.GetTextConstant(nameof(MORE_INFO_FOR_BUY_AUDIO_TITLE));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = "INFO";
                    }

                    return result;
                }
            }
            /// <summary>
            /// Same fallback rule; the literal uses typographic apostrophes and a dash, which are
            /// kept as written.
            /// </summary>
            public static string MORE_INFO_FOR_BUY_AUDIO
            {
                get
                {
                    var result = Instance.GetTextConstant(nameof(MORE_INFO_FOR_BUY_AUDIO));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = @"Hello and thank you for using our app. We hope you’re finding it useful. If you’d like to increase your study efficiency further still and be ready to pass that test in record time, we welcome you to get our 'Learning by Listening' audio add-on. What this add-on does is present questions from the chapters or study areas that you have selected in audio form. So, instead of learning or studying them simply by reading, you’ll be able to listen to recordings of the questions with answers done by human readers to really imprint the material in your brain. This is particularly useful as you can listen to the questions using this device while in the car or elsewhere to make the most of your study time. The audio materials cover, in a continuous question and answer format, most or all of the questions except those that require reference to complex charts or figures – for those kind of questions, make sure you study with the app itself. <P>As with the app, updates are free for life. Best yet, as an existing user of this app, you’re welcome to purchase the audio add-on at very significant discount compared to what the audio review sells for on its own elsewhere. So, what are you waiting for? <P>Click 'Back' button and then 'Buy now' to get the learning by listening audio review for this title now. ";
                    }

                    return result;
                }
            }
            /// <summary>
            /// Same fallback rule.
            /// </summary>
            public static string LOGOUT_SUCCESSFULL
            {
                get
                {
                    var result = Instance.GetTextConstant(nameof(RalreviaHelper.TextConstants.LOGOUT_SUCCESSFULL));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = "You have successfully logged out of Raldavia Cloud Services";
                    }

                    return result;
                }
            }
            /// <summary>
            /// Fixed text with no lookup.
            /// </summary>
            public static string SYNC_SUCCESSFUL => "Success!  Synchronization complete.";
            #endregion Alert messages

            #region Menu structure
            /// <summary>
            /// Describes the main menu as lines of pipe-separated fields: an icon name, a title
            /// name matching a property of this class, an action name, and on some lines a list of
            /// platform names. A stored value replaces the whole structure.
            /// </summary>
            public static string MAIN_MENU_STRUCTURE
            {
                get
                {
                    var result = Instance.GetTextConstant(nameof(RalreviaHelper.TextConstants.MAIN_MENU_STRUCTURE));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        // Exact, case-sensitive family names select the longer menu; any other
                        // family, including an empty name, gets the default.
                        switch (Setting.FamilyName)
                        {
                            case "FAA":
                            case "CANADA":
                            case "JAA":
                            case "UK":
                            case "ChinaATPL":
                            case "ChinaCAAC":
                                // The lines are joined with Environment.NewLine, so line endings
                                // follow the running platform. The cloud line and the library line
                                // appear only for these families.
                                result = "MENU_ICON_1|PREPARE_TO_TEST_TITLE|PREPARE_FOR_TEST_ACTION" + Environment.NewLine +
                                    "MENU_ICON_2|LOAD_SESSION_TITLE|LOAD_SESSION_ACTION" + Environment.NewLine +
                                    "MENU_ICON_3|CHECK_FOR_UPDATES_TITLE|CHECK_FOR_UPDATES_ACTION" + Environment.NewLine +
                                    "MENU_ICON_4|UNLOCKING_THIS_SOFTWARE_TITLE|UNLOCKING_APP_ACTION|WIN" + Environment.NewLine +
                                    "XF_CLOUD_SYNC|RALDAVIA_CLOUD_TITLE|RALDAVIA_CLOUD_ACTION|MACOS,WINSTORE" + Environment.NewLine +
                                    "MENU_ICON_5|ABOUT_TEST_TITLE|ABOUT_THE_TEST_ACTION" + Environment.NewLine +
                                    "MENU_ICON_6|AVIATION_LIBRARY_TITLE|AVIATION_LIBRARY_ACTION";
                                break;
                            default:
                                // Five entries, without the cloud and library lines. The blank
                                // line in the source adds nothing to the string.
                                result = "MENU_ICON_1|PREPARE_TO_TEST_TITLE|PREPARE_FOR_TEST_ACTION" + Environment.NewLine +
                                    "MENU_ICON_2|LOAD_SESSION_TITLE|LOAD_SESSION_ACTION" + Environment.NewLine +
                                    "MENU_ICON_3|CHECK_FOR_UPDATES_TITLE|CHECK_FOR_UPDATES_ACTION" + Environment.NewLine +
                                    "MENU_ICON_4|UNLOCKING_THIS_SOFTWARE_TITLE|UNLOCKING_APP_ACTION|WIN" + Environment.NewLine +

                                    "MENU_ICON_5|ABOUT_TEST_TITLE|ABOUT_THE_TEST_ACTION";
                                break;
                        }

                    }

                    return result;
                }
            }
            #endregion Menu structure

            #region API Texts
            /// <summary>
            /// Every entry from here on uses GetTextOrDefault: a stored value with any
            /// non-whitespace text wins; otherwise the literal is returned.
            /// </summary>
            public static string RALDAVIA_CLOUD_TITLE => GetTextOrDefault(nameof(RALDAVIA_CLOUD_TITLE), "Raldavia Cloud");
            public static string ABOUT_VIEW_TITLE => GetTextOrDefault(nameof(ABOUT_VIEW_TITLE), "About the test");
            public static string AVIATION_LIBRARY_VIEW_TITLE => GetTextOrDefault(nameof(AVIATION_LIBRARY_VIEW_TITLE), "Aviation library");
            public static string FIGURE_VIEW_TITLE => GetTextOrDefault(nameof(FIGURE_VIEW_TITLE), "Figure");
            public static string HELP_VIEW_TITLE => GetTextOrDefault(nameof(HELP_VIEW_TITLE), "Help");
            public static string LOAD_SESSION_VIEW_TITLE => GetTextOrDefault(nameof(LOAD_SESSION_VIEW_TITLE), "Load a Saved Session");
            public static string LOAD_SESSION_VIEW_LOCAL_LABEL => GetTextOrDefault(nameof(LOAD_SESSION_VIEW_LOCAL_LABEL), "Local");
            public static string LOAD_SESSION_VIEW_CLOUD_LABEL => GetTextOrDefault(nameof(LOAD_SESSION_VIEW_CLOUD_LABEL), "Cloud");
            public static string LOAD_SESSION_VIEW_CREDANTIALS_LABEL => GetTextOrDefault(nameof(LOAD_SESSION_VIEW_CREDANTIALS_LABEL), "Cloud Credentials");
            public static string LOAD_SESSION_VIEW_EMPTY_CLOUD_MESSAGE => GetTextOrDefault(nameof(LOAD_SESSION_VIEW_EMPTY_CLOUD_MESSAGE), "You don't currently have any saved cloud sessions.");
            public static string LOAD_SESSION_VIEW_REFRESH_LABEL => GetTextOrDefault(nameof(LOAD_SESSION_VIEW_REFRESH_LABEL), "Refresh");
            public static string LOAD_SESSION_VIEW_EDIT_NAME_LABEL => GetTextOrDefault(nameof(LOAD_SESSION_VIEW_EDIT_NAME_LABEL), "Edit name for saved session");
            public static string SAVE_LABEL => GetTextOrDefault(nameof(SAVE_LABEL), "Save");
            public static string CANCEL_LABEL => GetTextOrDefault(nameof(CANCEL_LABEL), "Cancel");
            /// <summary>
            /// Defaults may contain HTML such as a span with class view-title-label, so these are
            /// not always plain text.
            /// </summary>
            public static string FAVORITE_QUESTIONS_VIEW_TITLE => GetTextOrDefault(nameof(FAVORITE_QUESTIONS_VIEW_TITLE), "<span class='view-title-label'>My Favorite</span> (Saved) Questions");
            public static string SELECT_ALL_LABEL => GetTextOrDefault(nameof(SELECT_ALL_LABEL), "Select All");
            public static string SELECT_NONE_LABEL => GetTextOrDefault(nameof(SELECT_NONE_LABEL), "Select None");
            public static string FAVORITE_QUESTION_VIEW_REMOVE_FROM_LIST_LABEL => GetTextOrDefault(nameof(FAVORITE_QUESTION_VIEW_REMOVE_FROM_LIST_LABEL), "Remove the selected question(s) from \"My Favorite Questions\" list");
            public static string FAVORITE_QUESTION_VIEW_STUDY_SELECTED_LABEL => GetTextOrDefault(nameof(FAVORITE_QUESTION_VIEW_STUDY_SELECTED_LABEL), "Turn the selected question(s) into a test/study session to review now");
            public static string PRINT_VIEW_TITLE => GetTextOrDefault(nameof(PRINT_VIEW_TITLE), "Print");
            public static string PRINT_VIEW_VARIANT1_LABEL => GetTextOrDefault(nameof(PRINT_VIEW_VARIANT1_LABEL), "Question(s)");
            public static string PRINT_VIEW_VARIANT2_LABEL => GetTextOrDefault(nameof(PRINT_VIEW_VARIANT2_LABEL), "Figure(s)");
            public static string PRINT_VIEW_VARIANT3_LABEL => GetTextOrDefault(nameof(PRINT_VIEW_VARIANT3_LABEL), "Results");
            public static string PRINT_VIEW_QUESTION_VARIANT1_LABEL => GetTextOrDefault(nameof(PRINT_VIEW_QUESTION_VARIANT1_LABEL), "the current question (WITH answer + explanation)");
            public static string PRINT_VIEW_QUESTION_VARIANT2_LABEL => GetTextOrDefault(nameof(PRINT_VIEW_QUESTION_VARIANT2_LABEL), "the current question (WITHOUT answer + explanation)");
            public static string PRINT_VIEW_QUESTION_VARIANT3_LABEL => GetTextOrDefault(nameof(PRINT_VIEW_QUESTION_VARIANT3_LABEL), "the current question list WITH answers and explanations (this is like printing a book to read)");
            public static string PRINT_VIEW_QUESTION_VARIANT4_LABEL => GetTextOrDefault(nameof(PRINT_VIEW_QUESTION_VARIANT4_LABEL), "the current question list in a printed quiz format");
            public static string PRINT_VIEW_QUESTION_VARIANT5_LABEL => GetTextOrDefault(nameof(PRINT_VIEW_QUESTION_VARIANT5_LABEL), "the answer sheet for the above");
            public static string PRINT_VIEW_PRINT_FIGURES_LABEL => GetTextOrDefault(nameof(PRINT_VIEW_PRINT_FIGURES_LABEL), "also print the figure(s) that I will need to reference for the above question(s)");
            public static string PRINT_VIEW_PRINT_INCORRECT_ONLY_LABEL => GetTextOrDefault(nameof(PRINT_VIEW_PRINT_INCORRECT_ONLY_LABEL), "print incorrect questions only");
            public static string PRINT_VIEW_SUPPRESS_DUPLICATES => GetTextOrDefault(nameof(PRINT_VIEW_SUPPRESS_DUPLICATES), "suppress duplicates");
            public static string PRINT_VIEW_SELECTED_FIGURES_LABEL => GetTextOrDefault(nameof(PRINT_VIEW_SELECTED_FIGURES_LABEL), "The selected figure(s) below:");
            /// <summary>
            /// The fallback is built before the lookup and used only when the stored value is empty
            /// or whitespace.
            /// </summary>
            public static string PRINT_VIEW_RESULT_HELP_TEXT
            {
                get
                {
                    var text = @"<p>Click on the button below right to send an unofficial score report printout to your default web browser.You can then print the report by clicking File...Print from your browser.</p><p>To print the questions from your most recent session, including, potentially, only those that you got wrong, click on the 'Questions' tab at top and select options appropriately. </p>";

                    return GetTextOrDefault(nameof(PRINT_VIEW_RESULT_HELP_TEXT), text);
                }
            }
            public static string PRINT_VIEW_PRINT_TO_BROWSER_LABEL => GetTextOrDefault(nameof(PRINT_VIEW_PRINT_TO_BROWSER_LABEL), "Print to Browser");
            public static string QUESTION_LOOKUP_VIEW_SEARCH_CRITERIA_LABEL => GetTextOrDefault(nameof(QUESTION_LOOKUP_VIEW_SEARCH_CRITERIA_LABEL), "Search criteria");
            public static string QUESTION_LOOKUP_VIEW_STUDY_AREA_LABEL => GetTextOrDefault(nameof(QUESTION_LOOKUP_VIEW_STUDY_AREA_LABEL), "Study Area");
            public static string SEARCH_LABEL => GetTextOrDefault(nameof(SEARCH_LABEL), "Search");
            public static string QUESTION_LOOKUP_VIEW_HELP_LABEL => GetTextOrDefault(nameof(QUESTION_LOOKUP_VIEW_HELP_LABEL), "Please enter search criteries and click 'Search' button");
            public static string QUESTION_LOOKUP_VIEW_CONTAINING_TEXT_LABEL => GetTextOrDefault(nameof(QUESTION_LOOKUP_VIEW_CONTAINING_TEXT_LABEL), "Containing Text");
            public static string QUESTION_LOOKUP_VIEW_SEARCH_RESULTS_LABEL => GetTextOrDefault(nameof(QUESTION_LOOKUP_VIEW_SEARCH_RESULTS_LABEL), "Search results");
            public static string QUESTION_LOOKUP_VIEW_STUDY_SEARCH_RESULTS => GetTextOrDefault(nameof(QUESTION_LOOKUP_VIEW_STUDY_SEARCH_RESULTS), "Click here to view the checked search results items");
            public static string QUESTION_REVIEW_VIEW_INCORRECT_LABEL => GetTextOrDefault(nameof(QUESTION_REVIEW_VIEW_INCORRECT_LABEL), "Incorrect.");
            public static string QUESTION_REVIEW_VIEW_CORRECT_LABEL => GetTextOrDefault(nameof(QUESTION_REVIEW_VIEW_CORRECT_LABEL), "Correct.");
            public static string QUESTION_REVIEW_VIEW_INITIAL_INCORRECT_LABEL => GetTextOrDefault(nameof(QUESTION_REVIEW_VIEW_INITIAL_INCORRECT_LABEL), "Correct, but your initial answer selection was incorrect.");
            public static string STUDY_AREAS_VIEW_TITLE => GetTextOrDefault(nameof(STUDY_AREAS_VIEW_TITLE), "Select <span class='view-title-label'>Study Areas</span>");
            public static string QUESTION_LOOKUP_VIEW_LABEL => GetTextOrDefault(nameof(QUESTION_LOOKUP_VIEW_LABEL), "Question <span class='view-title-label'>Search</span>");
            public static string STUDY_AREAS_CHANGE_TEST_LABEL => GetTextOrDefault(nameof(STUDY_AREAS_CHANGE_TEST_LABEL), "CHANGE TEST");
            public static string STUDY_AREAS_STUDY_AREA_LABEL => GetTextOrDefault(nameof(STUDY_AREAS_STUDY_AREA_LABEL), "Study Area");
            public static string STUDY_AREAS_VIEW_PROGRESS_LABEL => GetTextOrDefault(nameof(STUDY_AREAS_VIEW_PROGRESS_LABEL), "Progress");
            public static string STUDY_AREAS_VIEW_NUMBER_OF_QUESTIOONS => GetTextOrDefault(nameof(STUDY_AREAS_VIEW_NUMBER_OF_QUESTIOONS), "Number of Questions");
            public static string BUY_NOW_LABEL => GetTextOrDefault(nameof(BUY_NOW_LABEL), "Buy Now");
            public static string NEXT_LABEL => GetTextOrDefault(nameof(NEXT_LABEL), "Next");
            public static string STUDY_AREAS_VIEW_STACKS_LABEL => GetTextOrDefault(nameof(STUDY_AREAS_VIEW_STACKS_LABEL), "Question Stacks");
            public static string STUDY_AREAS_VIEW_MY_QUESTIONS_LABEL => GetTextOrDefault(nameof(STUDY_AREAS_VIEW_MY_QUESTIONS_LABEL), "My Questions");
            public static string STUDY_AREAS_VIEW_QUESTION_LOOKUP_LABEL => GetTextOrDefault(nameof(STUDY_AREAS_VIEW_QUESTION_LOOKUP_LABEL), "Question Lookup");
            public static string BACK_TO_MENU_VIEW => GetTextOrDefault(nameof(BACK_TO_MENU_VIEW), "Back to Menu");
            public static string QUIZ_VIEW_SAVE_LABEL => GetTextOrDefault(nameof(QUIZ_VIEW_SAVE_LABEL), "Save");
            public static string QUIZ_VIEW_PRINT_LABEL => GetTextOrDefault(nameof(QUIZ_VIEW_PRINT_LABEL), "Print");
            public static string QUIZ_VIEW_GRADE_LABEL => GetTextOrDefault(nameof(QUIZ_VIEW_GRADE_LABEL), "Grade");
            public static string QUIZ_VIEW_MENU_LABEL => GetTextOrDefault(nameof(QUIZ_VIEW_MENU_LABEL), "Menu");
            public static string QUIZ_VIEW_QUESTION_STACK_LABEL => GetTextOrDefault(nameof(QUIZ_VIEW_QUESTION_STACK_LABEL), "Question Stack:");
            public static string QUIZ_VIEW_AUTO_MOVE_LABEL => GetTextOrDefault(nameof(QUIZ_VIEW_AUTO_MOVE_LABEL), "Auto Move");
            public static string QUIZ_VIEW_LANGUAGE_LABEL => GetTextOrDefault(nameof(QUIZ_VIEW_LANGUAGE_LABEL), "Language:");
            public static string QUIZ_VIEW_MODE_FULLSCREEN_LABEL => GetTextOrDefault(nameof(QUIZ_VIEW_MODE_FULLSCREEN_LABEL), "Full Screen");
            public static string QUIZ_VIEW_MODE_NORMAL_LABEL => GetTextOrDefault(nameof(QUIZ_VIEW_MODE_NORMAL_LABEL), "Normal");
            public static string QUIZ_VIEW_MODE_CATS_LABEL => GetTextOrDefault(nameof(QUIZ_VIEW_MODE_CATS_LABEL), "CATS");
            public static string QUIZ_VIEW_MODE_LASERGRADE_LABEL => GetTextOrDefault(nameof(QUIZ_VIEW_MODE_LASERGRADE_LABEL), "LaserGrade");
            public static string QUIZ_VIEW_TIME_LABEL => GetTextOrDefault(nameof(QUIZ_VIEW_TIME_LABEL), "Time");
            public static string QUIZ_VIEW_INDEX_LABEL => GetTextOrDefault(nameof(QUIZ_VIEW_INDEX_LABEL), "Index");
            public static string QUIZ_VIEW_FIGURE_PDF_LABEL => GetTextOrDefault(nameof(QUIZ_VIEW_FIGURE_PDF_LABEL), "Figures PDF");
            public static string QUIZ_VIEW_E6B_LABEL => GetTextOrDefault(nameof(QUIZ_VIEW_E6B_LABEL), "E6B");
            public static string QUIZ_VIEW_LOGOUT_LABEL => GetTextOrDefault(nameof(QUIZ_VIEW_LOGOUT_LABEL), "Log Out");
            public static string RESULTS_VIEW_TITLE => GetTextOrDefault(nameof(RESULTS_VIEW_TITLE), "Results");
            public static string RESULT_VIEW_YOUR_SCORE_LABEL => GetTextOrDefault(nameof(RESULT_VIEW_YOUR_SCORE_LABEL), "Your score:");
            public static string RESULT_VIEW_YOUR_RESULTS_LABEL => GetTextOrDefault(nameof(RESULT_VIEW_YOUR_RESULTS_LABEL), "Your Results");
            public static string RESULT_VIEW_PROGRESS_CHART_LABEL => GetTextOrDefault(nameof(RESULT_VIEW_PROGRESS_CHART_LABEL), "Progress Chart");
            public static string RESULT_VIEW_STUDY_AREA_CHART_LABEL => GetTextOrDefault(nameof(RESULT_VIEW_STUDY_AREA_CHART_LABEL), "Chart by Study Area");
            public static string RESULT_VIEW_FAA_LEARNING_CODE_LABEL => GetTextOrDefault(nameof(RESULT_VIEW_FAA_LEARNING_CODE_LABEL), "Chart by FAA Learning Code");
            public static string RESULT_VIEW_TRACK_PROGRESS_LABEL => GetTextOrDefault(nameof(RESULT_VIEW_TRACK_PROGRESS_LABEL), "Track and Share Progress");
            public static string RESULT_VIEW_SHARE_PROGRESS_LABEL => GetTextOrDefault(nameof(RESULT_VIEW_SHARE_PROGRESS_LABEL), "Share Progress");
            public static string RESULT_VIEW_INVITE_INSTRUCTOR_LABEL => GetTextOrDefault(nameof(RESULT_VIEW_INVITE_INSTRUCTOR_LABEL), "Invite an instructor to monitor my study");
            public static string RESULT_VIEW_MANGE_INSTRUCTOR_LIST_LABEL => GetTextOrDefault(nameof(RESULT_VIEW_MANGE_INSTRUCTOR_LIST_LABEL), "Manage the list of instructors / flight schools who can monitor my study");
            public static string RESULT_VIEW_INVITE_STUDENT_LABEL => GetTextOrDefault(nameof(RESULT_VIEW_INVITE_STUDENT_LABEL), "Invite a student whose written test study I'd like to monitor");
            public static string RESULT_VIEW_SEE_STUDY_STATUS_LABEL => GetTextOrDefault(nameof(RESULT_VIEW_SEE_STUDY_STATUS_LABEL), "See my study status");
            public static string RESULT_VIEW_REPORT_SCORES_LABLE => GetTextOrDefault(nameof(RESULT_VIEW_REPORT_SCORES_LABLE), "Report scores to my CFI/instructor/flight school/mentor:");
            public static string RESULT_VIEW_REPORT_SCORE_NEWER_LABEL => GetTextOrDefault(nameof(RESULT_VIEW_REPORT_SCORE_NEWER_LABEL), "Newer");
            public static string RESULT_VIEW_REPORT_SCORE_AUTO_LABEL => GetTextOrDefault(nameof(RESULT_VIEW_REPORT_SCORE_AUTO_LABEL), "Automatically each time I complete a graded session");
            public static string RESULT_VIEW_REPORT_SCORE_PROMT_LABEL => GetTextOrDefault(nameof(RESULT_VIEW_REPORT_SCORE_PROMT_LABEL), "Prompt me each time I complete a graded session");
            public static string RESULT_VIEW_SEND_SCORE_LABEL => GetTextOrDefault(nameof(RESULT_VIEW_SEND_SCORE_LABEL), "Send Score Report Now");
            public static string RESULT_VIEW_RESULTS_SUCCESFULLY_UPLOADED_LABEL => GetTextOrDefault(nameof(RESULT_VIEW_RESULTS_SUCCESFULLY_UPLOADED_LABEL), "study results succesfully uploaded!");
            public static string SAVE_SESSION_VIEW_TITLE => GetTextOrDefault(nameof(SAVE_SESSION_VIEW_TITLE), "Save Your Session");
            public static string SAVE_SESSION_VIEW_HELP_TEXT => GetTextOrDefault(nameof(SAVE_SESSION_VIEW_HELP_TEXT), "Please enter a descriptive name for this session below. A name has already been suggested for this session - you can keep  this or replace it with one of your choice.");
            public static string SAVE_SESSION_VIEW_SAVE_TO_LABEL => GetTextOrDefault(nameof(SAVE_SESSION_VIEW_SAVE_TO_LABEL), "save to");
            public static string SAVE_SESSION_VIEW_LOCAL_LABEL => GetTextOrDefault(nameof(SAVE_SESSION_VIEW_LOCAL_LABEL), "Local device");
            public static string SAVE_SESSION_VIEW_CLOUD_LABEL => GetTextOrDefault(nameof(SAVE_SESSION_VIEW_CLOUD_LABEL), "Cloud");
            public static string STACK_OPTIONS_VIEW_TITLE => GetTextOrDefault(nameof(STACK_OPTIONS_VIEW_TITLE), "Question Stack Management");
            public static string STACK_OPTIONS_AUTO_MOVE_TESTING_LABEL => GetTextOrDefault(nameof(STACK_OPTIONS_AUTO_MOVE_TESTING_LABEL), "Auto-stack movement in quiz/testing modes");
            public static string STACK_OPTIONS_AUTO_MOVE_LEARNING_LABEL => GetTextOrDefault(nameof(STACK_OPTIONS_AUTO_MOVE_LEARNING_LABEL), "Auto-stack movement in learning modes");
            public static string STACK_OPTIONS_CHANGE_SEVERAL_LABEL => GetTextOrDefault(nameof(STACK_OPTIONS_CHANGE_SEVERAL_LABEL), "Change the stacks of several questions at once:");
            public static string STACK_OPTIONS_VIEW_ALL_IN_CHAPTER_LABEL => GetTextOrDefault(nameof(STACK_OPTIONS_VIEW_ALL_IN_CHAPTER_LABEL), "All questions in the chapter");
            public static string STACK_OPTIONS_CHANGE_STACK_FOR_QUESTIONS_LABEL => GetTextOrDefault(nameof(STACK_OPTIONS_CHANGE_STACK_FOR_QUESTIONS_LABEL), "Change the stack of the following questions:");
            public static string STACK_OPTIONS_VIEW_ALL_IN_TEST_BANK_LABEL => GetTextOrDefault(nameof(STACK_OPTIONS_VIEW_ALL_IN_TEST_BANK_LABEL), "All questions in current test bank");
            public static string STACK_OPTIONS_VIEW_ALL_IN_STACK_LABEL => GetTextOrDefault(nameof(STACK_OPTIONS_VIEW_ALL_IN_STACK_LABEL), "All questions in current test bank that are currently in stack");
            public static string STACK_OPTIONS_TO_LABEL => GetTextOrDefault(nameof(STACK_OPTIONS_TO_LABEL), "to:");
            public static string STACK_OPTIONS_VIEW_STACK_NUMBER_LABEL => GetTextOrDefault(nameof(STACK_OPTIONS_VIEW_STACK_NUMBER_LABEL), "Stack number");
            public static string STACK_OPTIONS_VIEW_NEXT_HIGHER_LABEL => GetTextOrDefault(nameof(STACK_OPTIONS_VIEW_NEXT_HIGHER_LABEL), "The next higher stack (for example, 3->4)");
            public static string STACK_OPTIONS_VIEW_NEXT_LOWER_LABEL => GetTextOrDefault(nameof(STACK_OPTIONS_VIEW_NEXT_LOWER_LABEL), "The next lower stack (for example, 3->2)");
            public static string OK_LABEL => GetTextOrDefault(nameof(OK_LABEL), "OK");
            public static string TEST_OPTIONS_TITLE => GetTextOrDefault(nameof(TEST_OPTIONS_TITLE), "Test / Study Mode Options");
            public static string TEST_OPTIONS_TOGGLE_MODE_LABEL => GetTextOrDefault(nameof(TEST_OPTIONS_TOGGLE_MODE_LABEL), "Select a Mode Below then click 'Go'");
            public static string TEST_OPTIONS_ADVANCED_MODE_LABEL => GetTextOrDefault(nameof(TEST_OPTIONS_ADVANCED_MODE_LABEL), "Advanced Options");
            public static string TEST_OPTIONS_INTRODUCTION_MODE_LABEL => GetTextOrDefault(nameof(TEST_OPTIONS_INTRODUCTION_MODE_LABEL), "Introduction to Material (Flashcard Mode)");
            public static string TEST_OPTIONS_INTRODUCTION_MODE_DETAILS => GetTextOrDefault(nameof(TEST_OPTIONS_INTRODUCTION_MODE_DETAILS), "Shows the question and correct answer only.");
            public static string TEST_OPTIONS_LEARNING_MODE_LABEL => GetTextOrDefault(nameof(TEST_OPTIONS_LEARNING_MODE_LABEL), "Learning and Practice");
            public static string TEST_OPTIONS_LEARNING_MODE_DETAILS => GetTextOrDefault(nameof(TEST_OPTIONS_LEARNING_MODE_DETAILS), "A gentle introduction to and practice on the material. Repeats the ones you get incorrect.");
            public static string TEST_OPTIONS_STUDY1_MODE_LABEL => GetTextOrDefault(nameof(TEST_OPTIONS_STUDY1_MODE_LABEL), "Study I");
            public static string TEST_OPTIONS_STUDY1_MODE_DETAILS => GetTextOrDefault(nameof(TEST_OPTIONS_STUDY1_MODE_DETAILS), "A more challenging continuous study and practice mode with immediate post-question feedback.    While we encourage you to use the app in a way that suits you best, many users do the bulk of their studying in this highly effective mode.");
            public static string TEST_OPTIONS_STUDY2_MODE_LABEL => GetTextOrDefault(nameof(TEST_OPTIONS_STUDY2_MODE_LABEL), "Study II");
            public static string TEST_OPTIONS_STUDY2_MODE_DETAILS => GetTextOrDefault(nameof(TEST_OPTIONS_STUDY2_MODE_DETAILS), "More intense continuous study than Study 1, as option choices may be randomized and feedback only at the end.");
            public static string STUDY_OPTIONS_PRE_TEST_CHECK_LABEL => GetTextOrDefault(nameof(STUDY_OPTIONS_PRE_TEST_CHECK_LABEL), "pre-Test Check");
            public static string STUDY_OPTIONS_PRE_TEST_CHECK_DETAILS => GetTextOrDefault(nameof(STUDY_OPTIONS_PRE_TEST_CHECK_DETAILS), "Similar to Study 2, but on a fixed number of questions.");

            /// <summary>
            /// Same behaviour as the expression-bodied entries, written with an explicit get.
            /// </summary>
            public static string TEST_OPTIONS_SIMULATED_TEST_LABEL
            {
                get => GetTextOrDefault(nameof(TEST_OPTIONS_SIMULATED_TEST_LABEL), "Simulated Test");
            }

            public static string TEST_OPTIONS_SIMULATED_TEST_DETAILS
            {
                get => GetTextOrDefault(nameof(TEST_OPTIONS_SIMULATED_TEST_DETAILS), "Approximates the actual exam.");
            }

            public static string TEST_OPTIONS_LEARNING_BY_LISTENING_LABEL => GetTextOrDefault(nameof(TEST_OPTIONS_LEARNING_BY_LISTENING_LABEL), "Learning by Listening");

            public static string TEST_OPTIONS_TOGGLE_ADVANCED_LABEL => GetTextOrDefault(nameof(TEST_OPTIONS_TOGGLE_ADVANCED_LABEL), "Advanced Configuration Options");
            public static string TEST_OPTIONS_RETURN_TO_BASIC_LABEL => GetTextOrDefault(nameof(TEST_OPTIONS_RETURN_TO_BASIC_LABEL), "Return to Basic Options");
            public static string TEST_OPTIONS_WHY_SOME_DISABLED_LABEL => GetTextOrDefault(nameof(TEST_OPTIONS_WHY_SOME_DISABLED_LABEL), "Why are some options disabled?");
            public static string TEST_OPTIONS_FROM_SELECTED_SUBJECT => GetTextOrDefault(nameof(TEST_OPTIONS_FROM_SELECTED_SUBJECT), "From the subject areas I've selected...");
            public static string TEST_OPTIONS_JUST_KEEP_ASKING_LABEL => GetTextOrDefault(nameof(TEST_OPTIONS_JUST_KEEP_ASKING_LABEL), "Just keep asking me questions");
            public static string TEST_OPTIONS_ASK_CONTINUOUSLY_LABEL => GetTextOrDefault(nameof(TEST_OPTIONS_ASK_CONTINUOUSLY_LABEL), "continuously - I'll click 'exit' or 'grade' when I'm done");
            public static string TEST_OPTIONS_ASK_UNTIL_EACH_CORRECT_LABEL => GetTextOrDefault(nameof(TEST_OPTIONS_ASK_UNTIL_EACH_CORRECT_LABEL), "until I get each question correct once");
            public static string TEST_OPTIONS_ASK_UNTIL_SEEN_EACH_ONCE => GetTextOrDefault(nameof(TEST_OPTIONS_ASK_UNTIL_SEEN_EACH_ONCE), "until I've seen each question from the current pool once");
            public static string TEST_OPTIONS_ASK_ME_LABEL => GetTextOrDefault(nameof(TEST_OPTIONS_ASK_ME_LABEL), "Ask me");
            public static string TEST_OPTIONS_NOT_PRESENT_SAME_LABEL => GetTextOrDefault(nameof(TEST_OPTIONS_NOT_PRESENT_SAME_LABEL), "Try to not present the same question more than once");
            public static string TEST_OPTIONS_ANSWER_DEFAULT_ORDER => GetTextOrDefault(nameof(TEST_OPTIONS_ANSWER_DEFAULT_ORDER), "keep the answer choices in their default order");
            public static string TEST_OPTIONS_SHUFFLE_ANSWER_LABEL => GetTextOrDefault(nameof(TEST_OPTIONS_SHUFFLE_ANSWER_LABEL), "shuffle the answer choices");
            public static string TEST_OPTIONS_SHOW_CORRECT_ANSWER_ONLY_LABEL => GetTextOrDefault(nameof(TEST_OPTIONS_SHOW_CORRECT_ANSWER_ONLY_LABEL), "show me the correct answer only (learning mode)");
            public static string TEST_OPTIONS_SHOW_CORRECT_AFTER_QUESTION_LABEL => GetTextOrDefault(nameof(TEST_OPTIONS_SHOW_CORRECT_AFTER_QUESTION_LABEL), "show me the correct answer after each question");
            public static string TEST_OPTIONS_DONT_SHOW_RESULTS_UNTIL_END_LABEL => GetTextOrDefault(nameof(TEST_OPTIONS_DONT_SHOW_RESULTS_UNTIL_END_LABEL), "don't show me the results until the end of the session");
            public static string TEST_OPTIONS_SHOW_EXPLANATION_IMMEDIATELY_LABEL => GetTextOrDefault(nameof(TEST_OPTIONS_SHOW_EXPLANATION_IMMEDIATELY_LABEL), "Show me the explanation immediately after I answered the question");
            public static string TEST_OPTIONS_SHOW_EXPLANATION_IF_INCORRECT_LABEL => GetTextOrDefault(nameof(TEST_OPTIONS_SHOW_EXPLANATION_IF_INCORRECT_LABEL), "Show only if incorrect answer");
            public static string TEST_OPTINS_SHOW_EXPLANATION_ALWAYS_LABEL => GetTextOrDefault(nameof(TEST_OPTINS_SHOW_EXPLANATION_ALWAYS_LABEL), "Show always");
            public static string TEST_OPTIONS_LEARNING_BY_LISTENING_ADVANCED_LABEL => GetTextOrDefault(nameof(TEST_OPTIONS_LEARNING_BY_LISTENING_ADVANCED_LABEL), "Learning by Listening Audio Review");
            public static string GO_LABEL => GetTextOrDefault(nameof(GO_LABEL), "Go");
            public static string SELECT_TEST_TITLE => GetTextOrDefault(nameof(SELECT_TEST_TITLE), "<span class='view-title-label'>Select Test</span> to Prepare for");
            public static string SELECT_TEST_BY_DEFAULT_LABEL => GetTextOrDefault(nameof(SELECT_TEST_BY_DEFAULT_LABEL), "Select this test by default in the future");
            public static string SELECT_TEST_GROUPS_LABEL => GetTextOrDefault(nameof(SELECT_TEST_GROUPS_LABEL), "Test Groups");
            public static string SELECT_TEST_TEST_NAME_LABEL => GetTextOrDefault(nameof(SELECT_TEST_TEST_NAME_LABEL), "Test");
            public static string SELECT_TEST_NUMBER_OF_QUESTIONS_LABEL => GetTextOrDefault(nameof(SELECT_TEST_NUMBER_OF_QUESTIONS_LABEL), "Number of Questions");
            public static string SELECT_TEST_SELECT_LABEL => GetTextOrDefault(nameof(SELECT_TEST_SELECT_LABEL), "Select");
            public static string UPDATE_LABEL => GetTextOrDefault(nameof(UPDATE_LABEL), "Update");
            public static string INSTALL_LABEL => GetTextOrDefault(nameof(INSTALL_LABEL), "Install");
            public static string ACTIVATE_LABEL => GetTextOrDefault(nameof(ACTIVATE_LABEL), "Activate");
            public static string AUDIO_LABEL => GetTextOrDefault(nameof(AUDIO_LABEL), "Audio");
            public static string UNLOCK_VIEW_TITLE => GetTextOrDefault(nameof(UNLOCK_VIEW_TITLE), "Unlocking / Activating this App");
            public static string UNLOCK_VIEW_UNLOCK_NOW_LABEL => GetTextOrDefault(nameof(UNLOCK_VIEW_UNLOCK_NOW_LABEL), "Unlock Now");
            public static string UNLOCK_VIEW_UNDERSTAND_AND_AGREE_LABEL => GetTextOrDefault(nameof(UNLOCK_VIEW_UNDERSTAND_AND_AGREE_LABEL), "I understand and agree to the above.");
            public static string UNLOCK_VIEW_LOST_CODE => GetTextOrDefault(nameof(UNLOCK_VIEW_LOST_CODE), "Lost, never received, or not working unlock code?");
            public static string UNLOCK_VIEW_HAVING_TROUBLE_LABEL => GetTextOrDefault(nameof(UNLOCK_VIEW_HAVING_TROUBLE_LABEL), "Having trouble? Click here");
            public static string UNLOCK_VIEW_TRY_AUTO_ACTIVATION => GetTextOrDefault(nameof(UNLOCK_VIEW_TRY_AUTO_ACTIVATION), "Try the automatic activation process again");
            public static string UNLOCK_VIEW_VISIT_HELPDESK_LABEL => GetTextOrDefault(nameof(UNLOCK_VIEW_VISIT_HELPDESK_LABEL), "Visit helpdesk");
            public static string UNLOCK_VIEW_MANUAL_ACTIVATION_LABEL => GetTextOrDefault(nameof(UNLOCK_VIEW_MANUAL_ACTIVATION_LABEL), "Manual activation");
            public static string UNLOCK_VIEW_RETURN_TO_APP => GetTextOrDefault(nameof(UNLOCK_VIEW_RETURN_TO_APP), "Return to Program");
            public static string UNLOCK_VIEW_COPY_TIP_LABEL => GetTextOrDefault(nameof(UNLOCK_VIEW_COPY_TIP_LABEL), "TIP: Use the Windows shortcut keys CTRL-C to copy and CTRL-V to paste");
            public static string UPDATE_VIEW_TITLE => GetTextOrDefault(nameof(UPDATE_VIEW_TITLE), "Update");
            public static string UPDATE_VIEW_HEADER_LABEL => GetTextOrDefault(nameof(UPDATE_VIEW_HEADER_LABEL), "Check for Updates to Test Content");
            /// <summary>
            /// Stored HTML wins; otherwise the two-paragraph literal.
            /// </summary>
            public static string UPDATE_VIEW_HELP_TEXT1
            {
                get
                {
                    var text = @"<p>You can use this screen to periodically check for updates to the program's test preparation content.Updates are free!This screen will only update program CONTENT.</p><p>Should this content update fail, don't panic. Changes made available via this update screen are evolutionary rather than revolutionary, so if you have the current app, what you have is almost certain to be quite good enough to help you to do great on your test.We will update the app itself when and if truly significant changes occur. </p>";

                    return GetTextOrDefault(nameof(UPDATE_VIEW_HELP_TEXT1), text);
                }
            }
            public static string UPDATE_VIEW_HELP_TEXT2 => GetTextOrDefault(nameof(UPDATE_VIEW_HELP_TEXT2), "To update the test content for this title, click on 'Update' below. This will get you the latest available questions and learning content from our servers.");
            /// <summary>
            /// The fallback embeds a span with id updateByReplace and class styled-link; a stored
            /// override replaces that markup along with the text.
            /// </summary>
            public static string UPDATE_VIEW_HELP_TEXT3
            {
                get
                {
                    var text = @"<p><b> Updates not working?</ b > Occasionally our update servers may be unavailable. If you find the update to be unsuccessful, please wait a while and try again.If it still doesn't work, you can try <span id=""updateByReplace"" class=""styled-link""> updating by re-downloading all of the test content again</span>. This alternate method will likely work, though please be aware that it can be a larger download and hence take a bit more time. </p>";

                    return GetTextOrDefault(nameof(UPDATE_VIEW_HELP_TEXT3), text);
                }
            }
            public static string UPDATE_VIEW_UPDATE_BY_PATCH_BUTTON_LABEL => GetTextOrDefault(nameof(UPDATE_VIEW_UPDATE_BY_PATCH_BUTTON_LABEL), "Update");
            public static string EMAIL_LABEL => GetTextOrDefault(nameof(EMAIL_LABEL), "Email:");
            public static string PASSWORD_LABEL => GetTextOrDefault(nameof(PASSWORD_LABEL), "Password:");
            public static string LOG_IN_LABEL => GetTextOrDefault(nameof(LOG_IN_LABEL), "Log in");
            public static string LOST_PASSWORD_LABEL => GetTextOrDefault(nameof(LOST_PASSWORD_LABEL), "Lost Password");
            public static string PRIVACY_POLICY_LABEL => GetTextOrDefault(nameof(PRIVACY_POLICY_LABEL), "Privacy Policy");
            public static string SIGNUP_LABEL => GetTextOrDefault(nameof(SIGNUP_LABEL), "Sign up (FREE!)");
            /// <summary>
            /// Stored HTML wins; otherwise the two-paragraph literal about the cloud service.
            /// </summary>
            public static string RALDAVIA_CLOUD_HELP_TEXT1
            {
                get
                {
                    var text = @"<p>Raldavia Cloud is our internet - based system through which this app synchronizes and backs up your results, status, settings, and other useful things so that you can access them through multiple Raldavia apps and systems. Raldavia Cloud accounts are TOTALLY FREE.</p><p>Use of Raldavia Cloud services is entirely optional and voluntary. You do not need to sign up for or to log in to Raldavia Cloud to use the primary features of this app.While we will do our best to make it readily available, occasionally, Raldavia cloud services may be unavailable due to technical or other reasons; please plan accordingly. </p>";

                    return GetTextOrDefault(nameof(RALDAVIA_CLOUD_HELP_TEXT1), text);
                }
            }
            public static string RALDAVIA_CLOUD_LOGGED_IN_AS_LABEL => GetTextOrDefault(nameof(RALDAVIA_CLOUD_LOGGED_IN_AS_LABEL), "You are currently logged into Raldavia Cloud services as");
            public static string SYNC_NOW_LABEL => GetTextOrDefault(nameof(SYNC_NOW_LABEL), "Synchronize Now");
            public static string LOG_OUT_LABEL => GetTextOrDefault(nameof(LOG_OUT_LABEL), "Log Out");
            /// <summary>
            /// The fallback embeds a checkbox input with id autoSync inside a label; a stored
            /// override replaces that control along with the text.
            /// </summary>
            public static string RALDAVIA_CLOUD_HELP_TEXT2
            {
                get
                {
                    var text = @"As you are logged in, this app will periodically connect to the Raldavia Cloud servers to synchronize your results, status, settings, and other useful things so that you can access them through multiple Raldavia apps and systems. A reminder: Use of Raldavia Cloud services is entirely optional and voluntary. You do not need to sign up for or to log in to Raldavia Cloud to use the primary features of this app.While we will do our best to make it readily available, occasionally, Raldavia cloud services may be unavailable due to technical or other reasons; please plan accordingly. If you do not wish this app to periodically synchronize while you use this app, please click below. <div style=""padding: 10px 0;""><label for=""autoSync""><input id=""autoSync"" type=""checkbox""/>Only sync when I explicitly click 'Synchronize Now' above.</label></div> However, we do not recommend that you click the above option unless you absolutely must.If you click the above, your data will likely not be  synchronized as cleanly and certain compromises will likely need to  be made. Please also note that the above checkbox may revert to  'off' after certain app updates, so please be sure to monitor this  regularly if you really need it to be on.  ";

                    return GetTextOrDefault(nameof(RALDAVIA_CLOUD_HELP_TEXT2), text);
                }
            }
            public static string PLEASE_WAIT_LABEL => GetTextOrDefault(nameof(PLEASE_WAIT_LABEL), "Please wait ...");
            public static string DEMO_VIEW_GET_ACCESS_TO_ALL_LABEL => GetTextOrDefault(nameof(DEMO_VIEW_GET_ACCESS_TO_ALL_LABEL), "Get access to all the content in moments");
            public static string DEMO_VIEW_ALREADY_HAVE_CODE_LABEL => GetTextOrDefault(nameof(DEMO_VIEW_ALREADY_HAVE_CODE_LABEL), "Already have your unlock keycode?");
            public static string DEMO_VIEW_ACTIVATE_APP_LABEL => GetTextOrDefault(nameof(DEMO_VIEW_ACTIVATE_APP_LABEL), "Activate App");
            /// <summary>
            /// The calculator labels below are plain GetTextOrDefault entries. Result labels end in
            /// "=" as part of their text.
            /// </summary>
            public static string E6B_VIEW_TITLE => GetTextOrDefault(nameof(E6B_VIEW_TITLE), "E6B-style Calculators");
            public static string E6B_WIND_SPEED_LABEL => GetTextOrDefault(nameof(E6B_WIND_SPEED_LABEL), "Wind Speed");
            public static string E6B_WIND_DIRECTION_LABEL => GetTextOrDefault(nameof(E6B_WIND_DIRECTION_LABEL), "Wind Direction");
            public static string E6B_HEADING_LABEL => GetTextOrDefault(nameof(E6B_HEADING_LABEL), "Heading, GroundSpeed, and Wind Correction");
            public static string E6B_COURSE_LABEL => GetTextOrDefault(nameof(E6B_COURSE_LABEL), "Course, GroundSpeed, and Wind Correction");
            public static string E6B_MAGNETIC_VARIATION_USA_LABEL => GetTextOrDefault(nameof(E6B_MAGNETIC_VARIATION_USA_LABEL), "Magnetic Variation (Continental USA)");
            public static string E6B_MAGNETIC_VARIATION_WE_LABEL => GetTextOrDefault(nameof(E6B_MAGNETIC_VARIATION_WE_LABEL), "Magnetic Variation (Western Europe)");
            public static string E6B_MAGNETIC_VARIATION_ALASKA_LABEL => GetTextOrDefault(nameof(E6B_MAGNETIC_VARIATION_ALASKA_LABEL), "Magnetic Variation (Alaska)");
            public static string E6B_DENSITY_ALTITUDE_LABEL => GetTextOrDefault(nameof(E6B_DENSITY_ALTITUDE_LABEL), "Density Altitude");
            public static string E6B_WIND_CHILL_LABEL => GetTextOrDefault(nameof(E6B_WIND_CHILL_LABEL), "Wind Chill");
            public static string E6B_DEWPOINT_LABEL => GetTextOrDefault(nameof(E6B_DEWPOINT_LABEL), "Dewpoint");
            public static string E6B_HEAT_INDEX_LABEL => GetTextOrDefault(nameof(E6B_HEAT_INDEX_LABEL), "Heat Index");
            public static string E6B_CELSIUS_TO_FAHRENHEIT_LABEL => GetTextOrDefault(nameof(E6B_CELSIUS_TO_FAHRENHEIT_LABEL), "Celsius to Fahrenheit");
            public static string E6B_RUNWAY_CROSSWINDS_LABEL => GetTextOrDefault(nameof(E6B_RUNWAY_CROSSWINDS_LABEL), "Runway Crosswinds");
            public static string E6B_MPH_TO_KNOTS_LABEL => GetTextOrDefault(nameof(E6B_MPH_TO_KNOTS_LABEL), "MPH to Knots");
            public static string E6B_KNOTS_TO_MPH_LABEL => GetTextOrDefault(nameof(E6B_KNOTS_TO_MPH_LABEL), "Knots to MPH");
            public static string E6B_RELATIVE_HUMIDITY_LABEL => GetTextOrDefault(nameof(E6B_RELATIVE_HUMIDITY_LABEL), "Relative Humidity");
            public static string E6B_PRESSURE_CONVERSION_LABEL => GetTextOrDefault(nameof(E6B_PRESSURE_CONVERSION_LABEL), "Pressure Conversion");
            public static string E6B_FAHRENHEIT_TO_CELSIUS_LABEL => GetTextOrDefault(nameof(E6B_FAHRENHEIT_TO_CELSIUS_LABEL), "Fahrenheit to Celsius");
            public static string E6B_TRUE_AIRSPEED_LABEL => GetTextOrDefault(nameof(E6B_TRUE_AIRSPEED_LABEL), "True Airspeed");
            public static string E6B_GROUND_SPEED_LABEL => GetTextOrDefault(nameof(E6B_GROUND_SPEED_LABEL), "Ground Speed");
            public static string E6B_COURSE_SMALL_LABEL => GetTextOrDefault(nameof(E6B_COURSE_SMALL_LABEL), "Course");
            public static string E6B_HEADING_SMALL_LABEL => GetTextOrDefault(nameof(E6B_HEADING_SMALL_LABEL), "Heading");
            public static string E6B_CALCULATE_WIND_SPEED_LABEL => GetTextOrDefault(nameof(E6B_CALCULATE_WIND_SPEED_LABEL), "Calculate Wind Speed");
            public static string E6B_CLEAR_WIND_SPEED_LABEL => GetTextOrDefault(nameof(E6B_CLEAR_WIND_SPEED_LABEL), "Clear Wind Speed Values");
            public static string E6B_CALCULATED_WIND_SPEED_LABEL => GetTextOrDefault(nameof(E6B_CALCULATED_WIND_SPEED_LABEL), "Calculated Wind Speed =");
            public static string E6B_CALCULATE_WIND_DIRECTION_LABEL => GetTextOrDefault(nameof(E6B_CALCULATE_WIND_DIRECTION_LABEL), "Calculate Wind Direction");
            public static string E6B_CLEAR_WIND_DIRECTION_LABEL => GetTextOrDefault(nameof(E6B_CLEAR_WIND_DIRECTION_LABEL), "Clear Wind Direction Values");
            public static string E6B_CALCULATED_WIND_DIRECTION_LABEL => GetTextOrDefault(nameof(E6B_CALCULATED_WIND_DIRECTION_LABEL), "Calculated Wind Direction =");
            public static string E6B_HEADING_GS_WCA_LABEL => GetTextOrDefault(nameof(E6B_HEADING_GS_WCA_LABEL), "Heading, Ground Speed, And Wind Correction Angle");
            public static string E6B_CALCULATE_H_GS_WCA_LABEL => GetTextOrDefault(nameof(E6B_CALCULATE_H_GS_WCA_LABEL), "Calculate Heading, GS and WCA");
            public static string E6B_CLEAR_H_GS_WCA_LABEL => GetTextOrDefault(nameof(E6B_CLEAR_H_GS_WCA_LABEL), "Clear Heading, GS and WCA Values");
            public static string E6B_CALCULATED_LABEL => GetTextOrDefault(nameof(E6B_CALCULATED_LABEL), "Calculated");
            public static string E6B_WIND_CORRECTION_ANGLE => GetTextOrDefault(nameof(E6B_WIND_CORRECTION_ANGLE), "Wind Correction Angle");
            public static string E6B_COURSE_GS_WCA_LABEL => GetTextOrDefault(nameof(E6B_COURSE_GS_WCA_LABEL), "Course, Ground Speed, And Wind Correction Angle");
            public static string E6B_CALCULATE_C_GS_WCA => GetTextOrDefault(nameof(E6B_CALCULATE_C_GS_WCA), "Calculate Course, GS and WCA");
            public static string E6B_CLEAR_C_GS_WCA => GetTextOrDefault(nameof(E6B_CLEAR_C_GS_WCA), "Clear Course, GS and WCA Values");
            public static string E6B_MV_USA_LABEL => GetTextOrDefault(nameof(E6B_MV_USA_LABEL), "Magnetic Variation (Continental USA) - ROUGH APPROXIMATION ONLY");
            public static string E6B_LATITUDE_ND_LABEL => GetTextOrDefault(nameof(E6B_LATITUDE_ND_LABEL), "Latitude (North Degrees)");
            public static string E6B_LONGITUDE_WD_LABEL => GetTextOrDefault(nameof(E6B_LONGITUDE_WD_LABEL), "Longitude (West Degrees)");
            public static string E6B_CALCULATE_CUSA_MV_LABEL => GetTextOrDefault(nameof(E6B_CALCULATE_CUSA_MV_LABEL), "Calculate CUSA Magnetic Variation");
            public static string E6B_CLEAR_CUSA_MV_LABEL => GetTextOrDefault(nameof(E6B_CLEAR_CUSA_MV_LABEL), "Clear CUSA Magnetic Variation Values");
            public static string E6B_CALCULATED_VARIATION_LABEL => GetTextOrDefault(nameof(E6B_CALCULATED_VARIATION_LABEL), "Calculated Variation =");
            public static string E6B_MV_WE_LABEL => GetTextOrDefault(nameof(E6B_MV_WE_LABEL), "Magnetic Variation (Western Europe) - ROUGH APPROXIMATION ONLY");
            public static string E6B_ENTER_LABEL => GetTextOrDefault(nameof(E6B_ENTER_LABEL), "Enter");
            public static string E6B_CALCULATE_WE_MV_LABEL => GetTextOrDefault(nameof(E6B_CALCULATE_WE_MV_LABEL), "Calculate WE Magnetic Variation");
            public static string E6B_CLEAR_WE_MV_LABEL => GetTextOrDefault(nameof(E6B_CLEAR_WE_MV_LABEL), "Clear WE Magnetic Variation Values");
            public static string E6B_MV_ALASKA_LABEL => GetTextOrDefault(nameof(E6B_MV_ALASKA_LABEL), "Magnetic Variation (Alaska) - ROUGH APPROXIMATION ONLY");
            public static string E6B_CALCULATE_AK_MV_LABEL => GetTextOrDefault(nameof(E6B_CALCULATE_AK_MV_LABEL), "Calculate AK Magnetic Variation");
            public static string E6B_CLEAR_AK_MV_LABEL => GetTextOrDefault(nameof(E6B_CLEAR_AK_MV_LABEL), "Clear AK Magnetic Variation Values");
            public static string E6B_PRESSURE_ALTITUDE_FT_LABEL => GetTextOrDefault(nameof(E6B_PRESSURE_ALTITUDE_FT_LABEL), "Pressure Altitude (Ft)");
            public static string E6B_ACTUAL_TEMPERATURE_LABEL => GetTextOrDefault(nameof(E6B_ACTUAL_TEMPERATURE_LABEL), "Actual Temperature");
            public static string E6B_CALCULATE_DENSITY_ALTITUDE_LABEL => GetTextOrDefault(nameof(E6B_CALCULATE_DENSITY_ALTITUDE_LABEL), "Calculate Density Altitude");
            public static string E6B_CLEAR_DENSITY_ALTITUDE_LABEL => GetTextOrDefault(nameof(E6B_CLEAR_DENSITY_ALTITUDE_LABEL), "Clear Density Altitude Values");
            public static string E6B_CALCULATED_DENSITY_ALTITUDE_LABEL => GetTextOrDefault(nameof(E6B_CALCULATED_DENSITY_ALTITUDE_LABEL), "Calculated Density Altitude =");
            public static string E6B_TEMPERATURE_OAT_LABEL => GetTextOrDefault(nameof(E6B_TEMPERATURE_OAT_LABEL), "Temperature (OAT)");
            public static string E6B_WIND_LABEL => GetTextOrDefault(nameof(E6B_WIND_LABEL), "Wind");
            public static string E6B_KNOTS_LABEL => GetTextOrDefault(nameof(E6B_KNOTS_LABEL), "Knots");
            public static string E6B_CLEAR_WIND_CHILL_LABEL => GetTextOrDefault(nameof(E6B_CLEAR_WIND_CHILL_LABEL), "Clear Wind Chill Values");
            public static string E6B_CALCULATE_WIND_CHILL_LABEL => GetTextOrDefault(nameof(E6B_CALCULATE_WIND_CHILL_LABEL), "Calculate Wind Chill");
            public static string E6B_CALCULATED_WIND_CHILL_LABEL => GetTextOrDefault(nameof(E6B_CALCULATED_WIND_CHILL_LABEL), "Calculated Wind Chill =");
            public static string E6B_CALCULATE_DEWPOINT_LABEL => GetTextOrDefault(nameof(E6B_CALCULATE_DEWPOINT_LABEL), "Calculate Dewpoint");
            public static string E6B_CLEAR_DEWPOINT_LABEL => GetTextOrDefault(nameof(E6B_CLEAR_DEWPOINT_LABEL), "Clear Dewpoint Values");
            public static string E6B_CALCULATE_HEAT_INDEX_LABEL => GetTextOrDefault(nameof(E6B_CALCULATE_HEAT_INDEX_LABEL), "Calculate Heat Index");
            public static string E6B_CLEAR_HEAT_INDEX_LABEL => GetTextOrDefault(nameof(E6B_CLEAR_HEAT_INDEX_LABEL), "Clear Heat Index Values");
            public static string E6B_CALCULATED_DEWPOINT_LABEL => GetTextOrDefault(nameof(E6B_CALCULATED_DEWPOINT_LABEL), "Calculated Dewpoint =");
            public static string E6B_CALCULATED_HEAT_INDEX_LABEL => GetTextOrDefault(nameof(E6B_CALCULATED_HEAT_INDEX_LABEL), "Calculated Heat Index =");
            public static string E6B_CALCULATE_FAHRENHEIT => GetTextOrDefault(nameof(E6B_CALCULATE_FAHRENHEIT), "Calculate Fahrenheit");
            public static string E6B_CLEAR_TEMPERATURE_LABEL => GetTextOrDefault(nameof(E6B_CLEAR_TEMPERATURE_LABEL), "Clear Temperature Values");
            public static string E6B_CALCULATED_TEMPERATURE_LABEL => GetTextOrDefault(nameof(E6B_CALCULATED_TEMPERATURE_LABEL), "Calculated Temperature =");
            public static string E6B_CALCULATE_CELSIUS_LABEL => GetTextOrDefault(nameof(E6B_CALCULATE_CELSIUS_LABEL), "Calculate Celsius");
            public static string E6B_MILLIBARS_LABEL => GetTextOrDefault(nameof(E6B_MILLIBARS_LABEL), "Millibars");
            public static string E6B_CALCULATE_BAROMETRIC_PRESSURE_LABEL => GetTextOrDefault(nameof(E6B_CALCULATE_BAROMETRIC_PRESSURE_LABEL), "Calculate Barometric Pressure");
            public static string E6B_INCHES_MERCURY_LABEL => GetTextOrDefault(nameof(E6B_INCHES_MERCURY_LABEL), "Inches Mercury");
            public static string E6B_CLEAR_BAROMETRIC_PRESSURE_LABEL => GetTextOrDefault(nameof(E6B_CLEAR_BAROMETRIC_PRESSURE_LABEL), "Clear Barometric Pressure Values");
            public static string E6B_CONVERT_BAROMETRIC_PRESSURE_LABEL => GetTextOrDefault(nameof(E6B_CONVERT_BAROMETRIC_PRESSURE_LABEL), "Converted Barometric Pressure =");
            public static string E6B_CALCULATE_RELATIVE_HUMIDITY_LABEL => GetTextOrDefault(nameof(E6B_CALCULATE_RELATIVE_HUMIDITY_LABEL), "Calculate Relative Humidity");
            public static string E6B_CLEAR_RELATIVE_HUMIDITY_LABEL => GetTextOrDefault(nameof(E6B_CLEAR_RELATIVE_HUMIDITY_LABEL), "Clear Relative Humidity Values");
            public static string E6B_KNOTHS_TO_MILES_PER_HOUR_LABEL => GetTextOrDefault(nameof(E6B_KNOTHS_TO_MILES_PER_HOUR_LABEL), "Knots to Miles Per Hour");
            public static string E6B_KNOTS_OR_NAUTICAL_MILES_LABEL => GetTextOrDefault(nameof(E6B_KNOTS_OR_NAUTICAL_MILES_LABEL), "Knots or Nautical Miles");
            public static string E6B_CALCULATE_MPH => GetTextOrDefault(nameof(E6B_CALCULATE_MPH), "Calculate MPH");
            public static string E6B_CLEAR_SEED_DISTANCE_LABEL => GetTextOrDefault(nameof(E6B_CLEAR_SEED_DISTANCE_LABEL), "Clear Speed/Distance Values");
            public static string E6B_CALCULATED_MPH_LABEL => GetTextOrDefault(nameof(E6B_CALCULATED_MPH_LABEL), "Calculated MPH or Statute Miles =");
            public static string E6B_MILES_PER_HOUR_TO_KNOTS_LABEL => GetTextOrDefault(nameof(E6B_MILES_PER_HOUR_TO_KNOTS_LABEL), "Miles Per Hour to Knots");
            public static string E6B_MPH_OR_STATUTE_MILES_LABEL => GetTextOrDefault(nameof(E6B_MPH_OR_STATUTE_MILES_LABEL), "MPH or Statute Miles");
            public static string E6B_CALCULATE_KNOTS_LABEL => GetTextOrDefault(nameof(E6B_CALCULATE_KNOTS_LABEL), "Calculate Knots");
            public static string E6B_CALCULATED_KNOTS_LABEL => GetTextOrDefault(nameof(E6B_CALCULATED_KNOTS_LABEL), "Calculated Knots or Nautical Miles =");
            public static string E6B_RUNWAY_COMPASS_HEADING_LABEL => GetTextOrDefault(nameof(E6B_RUNWAY_COMPASS_HEADING_LABEL), "Runway Compass Heading");
            public static string E6B_WIND_FROM_COMPASS_DERCTION_LABEL => GetTextOrDefault(nameof(E6B_WIND_FROM_COMPASS_DERCTION_LABEL), "Wind (From) Compass Direction");
            public static string E6B_WIND_SPEED_IN_KNOTS_OR_MPH_LABEL => GetTextOrDefault(nameof(E6B_WIND_SPEED_IN_KNOTS_OR_MPH_LABEL), "Wind Speed In Knots or MPH");
            public static string E6B_CALCULATE_CROSSWIND_LABEL => GetTextOrDefault(nameof(E6B_CALCULATE_CROSSWIND_LABEL), "Calculate Crosswind");
            public static string E6B_CLEAR_CROSSWIND_LABEL => GetTextOrDefault(nameof(E6B_CLEAR_CROSSWIND_LABEL), "Clear Crosswind Values");
            public static string E6B_LABEL_CROSSWIND_IN_KNOTS_OR_MPH_LABEL => GetTextOrDefault(nameof(E6B_LABEL_CROSSWIND_IN_KNOTS_OR_MPH_LABEL), "Crosswind In Knots or MPH");
            public static string E6B_FORWARD_GROUND_SPDD_LOSS_LABEL => GetTextOrDefault(nameof(E6B_FORWARD_GROUND_SPDD_LOSS_LABEL), "Forward Ground Speed Loss In Knots or MPH");
            public static string E6B_INDICATED_AIRSPEED_LABEL => GetTextOrDefault(nameof(E6B_INDICATED_AIRSPEED_LABEL), "Indicated Airspeed");
            public static string E6B_MSL_ALTITUDE_LABEL => GetTextOrDefault(nameof(E6B_MSL_ALTITUDE_LABEL), "MSL Altitude");
            public static string E6B_CALCULATE_TRUE_AIRSPEED_LABEL => GetTextOrDefault(nameof(E6B_CALCULATE_TRUE_AIRSPEED_LABEL), "Calculate True Airspeed");
            public static string E6B_CLEAR_TRUE_AIRSPEED_LABEL => GetTextOrDefault(nameof(E6B_CLEAR_TRUE_AIRSPEED_LABEL), "Clear True Airspeed Values");
            public static string E6B_CALCULATED_TRUE_AIRSPEED_LABEL => GetTextOrDefault(nameof(E6B_CALCULATED_TRUE_AIRSPEED_LABEL), "Calculated True Airspeed =");
            /// <summary>
            /// Labels for the group selection view, all with literal defaults.
            /// </summary>
            public static string GROUP_VIEW_TITLE => GetTextOrDefault(nameof(GROUP_VIEW_TITLE), "Select Your Test and Check for Updates");
            public static string E6B_QUICK_UPDATE_INSTALL_LABEL => GetTextOrDefault(nameof(E6B_QUICK_UPDATE_INSTALL_LABEL), "Quick Update/ Install:");
            public static string GROUP_VIEW_CURRENT_GROUP_LABEL => GetTextOrDefault(nameof(GROUP_VIEW_CURRENT_GROUP_LABEL), "Current");
            public static string GROUP_VIEW_ACTIVATED_GROUP_LABEL => GetTextOrDefault(nameof(GROUP_VIEW_ACTIVATED_GROUP_LABEL), "Activated");
            public static string GROUP_VIEW_INSTALLED_GROUP_LABEL => GetTextOrDefault(nameof(GROUP_VIEW_INSTALLED_GROUP_LABEL), "Installed");
            public static string GROUP_VIEW_ACTIVATED_AND_INSTALLED_GROUP_LABEL => GetTextOrDefault(nameof(GROUP_VIEW_ACTIVATED_AND_INSTALLED_GROUP_LABEL), "Activated + Installed");
            public static string GROUP_VIEW_ALL_GROUP_LABEL => GetTextOrDefault(nameof(GROUP_VIEW_ALL_GROUP_LABEL), "All");
            public static string GROUP_VIEW_UPDATE_SEVERAL_LABEL => GetTextOrDefault(nameof(GROUP_VIEW_UPDATE_SEVERAL_LABEL), "You can also install or update several items at once by checking multiple boxes at left and then clicking");
            public static string UPDATE_VIEW_HERE_LABEL => GetTextOrDefault(nameof(UPDATE_VIEW_HERE_LABEL), "here");
            public static string GROUP_VIEW_TEST_GROUP_LABEL => GetTextOrDefault(nameof(GROUP_VIEW_TEST_GROUP_LABEL), "Test Group");
            public static string GROUP_VIEW_UP_TO_DATE_LABEL => GetTextOrDefault(nameof(GROUP_VIEW_UP_TO_DATE_LABEL), "Up to Date?");
            public static string GROUP_VIEW_UNLOCKED_LABEL => GetTextOrDefault(nameof(GROUP_VIEW_UNLOCKED_LABEL), "Unlocked?");
            public static string GROUP_VIEW_AUDIO_ACCESS_LABEL => GetTextOrDefault(nameof(GROUP_VIEW_AUDIO_ACCESS_LABEL), "Audio Access?");
            public static string CHECK_LABEL => GetTextOrDefault(nameof(CHECK_LABEL), "Check");
            public static string YES_LABEL => GetTextOrDefault(nameof(YES_LABEL), "Yes");
            public static string UNLOCK_LABEL => GetTextOrDefault(nameof(UNLOCK_LABEL), "Unlock");
            public static string LOAD_SESSION_VIEW_YOU_DONT_HAVE_SESSIONS_LABEL => GetTextOrDefault(nameof(LOAD_SESSION_VIEW_YOU_DONT_HAVE_SESSIONS_LABEL), "You don't have any saved session yet.");
            public static string LOAD_SESSION_VIEW_DONT_HAVE_CLOUD_SESSION_LABEL => GetTextOrDefault(nameof(LOAD_SESSION_VIEW_DONT_HAVE_CLOUD_SESSION_LABEL), "You don't currently have any saved cloud sessions.");
            public static string MY_QUESTIONS_VIEW_DONT_HAVE_FAVORITE_LABEL => GetTextOrDefault(nameof(MY_QUESTIONS_VIEW_DONT_HAVE_FAVORITE_LABEL), "You currently have no favorite questions.<br/>Questions can be marked as favorites while taking tests");
            public static string QUESTION_LOOKUP_NOTHING_MATCHES_LABEL => GetTextOrDefault(nameof(QUESTION_LOOKUP_NOTHING_MATCHES_LABEL), "Sorry, nothing matches your search criteria. Please modify your search criteria and try again.");
            public static string QUIZ_VIEW_RETURN_TO_QUESTION_LABEL => GetTextOrDefault(nameof(QUIZ_VIEW_RETURN_TO_QUESTION_LABEL), "Return to Question");
            public static string RESULT_VIEW_PRACTICE_INCORRECT_QUESTIONS_LABEL => GetTextOrDefault(nameof(RESULT_VIEW_PRACTICE_INCORRECT_QUESTIONS_LABEL), "Practice and Review Unanswered and Incorrect Questions");
            public static string RESULT_VIEW_WHAT_IS_THIS_LABEL => GetTextOrDefault(nameof(RESULT_VIEW_WHAT_IS_THIS_LABEL), "What is this?");
            public static string RESULT_VIEW_NOT_DATA_ENOUGHT_FOR_CHART_LABEL => GetTextOrDefault(nameof(RESULT_VIEW_NOT_DATA_ENOUGHT_FOR_CHART_LABEL), "Not enough data for this chart.");
            public static string RESULT_VIEW_HIGHLIGHTS_QUESTIONS_LABEL => GetTextOrDefault(nameof(RESULT_VIEW_HIGHLIGHTS_QUESTIONS_LABEL), "Highlights related questions in list. Return to main screen to view.");
            public static string TEST_SELECTION_UNLOCKED_LABEL => GetTextOrDefault(nameof(TEST_SELECTION_UNLOCKED_LABEL), "unlocked");
            /// <summary>
            /// Same fallback rule as GetTextOrDefault, with the literal built first.
            /// </summary>
            public static string ANY_TEST_AVAILABLE_WARNING
            {
                get
                {
                    var text = @"There don't seem to be any test available that match the selections you've made on this screen.";

                    return GetTextOrDefault(nameof(ANY_TEST_AVAILABLE_WARNING), text);
                }
            }
            /// <summary>
            /// Same fallback rule.
            /// </summary>
            public static string CHAPTER_SELECTION_HELP
            {
                get
                {
                    var text = @"Click the icon to the right of a chapter name below to quickly select or deselect all of the questions in that chapter or click on a chapter name itself to select individual subchapters within that chapter (where available).";

                    return GetTextOrDefault(nameof(CHAPTER_SELECTION_HELP), text);
                }
            }
            /// <summary>
            /// Same fallback rule.
            /// </summary>
            public static string SUBCHAPTER_SELECTION_HELP
            {
                get
                {
                    var text = @"Use this screen to select the subchapters of the above study area that you want to study.  After you check the subchapters below that you want to study, click on the 'Back' button to return to the main chapter selection screen.";

                    return GetTextOrDefault(nameof(SUBCHAPTER_SELECTION_HELP), text);
                }
            }
            public static string END_SESSION_ALERT => GetTextOrDefault(nameof(END_SESSION_ALERT), "Are you sure you want to end this session?");

            public static string FLASHCARD_MODE_NOTE => GetTextOrDefault(nameof(FLASHCARD_MODE_NOTE), "This app is currently in FLASHCARD MODE where you can learn by seeing the question and correct answer, but you are NOT asked to answer the question.  To be able to answer the questions yourself, select a different mode from the test options screen when starting a session.");
            public static string PSI_TEST_MODE_LABEL => GetTextOrDefault(nameof(PSI_TEST_MODE_LABEL), "PSI / LaserGrade");
            public static string DEVICE_VALIDATION_FAILED => GetTextOrDefault(nameof(DEVICE_VALIDATION_FAILED), "Device validation failed");
            public static string APPSTORE_CONNECTION_ERROR => GetTextOrDefault(nameof(APPSTORE_CONNECTION_ERROR), "Unable to access App Store.Please check your connection and try again.");
            public static string SELECT_ANOTHER_ANSWER_LABEL => GetTextOrDefault(nameof(SELECT_ANOTHER_ANSWER_LABEL), "Incorrect. Please select another answer.");
            public static string CONTENT_UPDATES_AVAILABLE_MESSAGE => GetTextOrDefault(nameof(CONTENT_UPDATES_AVAILABLE_MESSAGE), "Content updates to this test group are available. Download and install updates now?");
            /// <summary>
            /// Same fallback rule; the default is wrapped in a paragraph tag.
            /// </summary>
            public static string MOBILE_PRIVACY_POLICY_TITLE
            {
                get
                {
                    var text = @"<p>Privacy, Security, and Data Usage Notice(Test Prep Apps); Your Consent is Requested.</p>";

                    return GetTextOrDefault(nameof(MOBILE_PRIVACY_POLICY_TITLE), text);
                }
            }
            /// <summary>
            /// Two-paragraph HTML default, replaced entirely by a stored value.
            /// </summary>
            public static string MOBILE_PRIVACY_POLICY_BODY
            {
                get
                {
                    var text = @"<p>Thank you for using our app! We aim to use as little of your personal data as we need to for the useful and efficient running of this app and we want to be as transparent as possible in letting you know about how we use this data. By default, this app collects and transmits very little personally identifying information.In the unlikely but not entirely impossible case that this app crashes, certain crash reports sent to us to help us better understand the technical nature of the crash may include basic information about your device, including hardware and operating system information. It may also send information about your order history, including information about any in-app purchases you may have made.If you have identified yourself optionally elsewhere in this app, such as by agreeing to the use of cloud features(where available), this app may also let us know about email address to us as part of this reporting feature. Likewise, if you have identified yourself optionally to us elsewhere inside this app, this information may be sent to our servers during requests for update and other essential technical tasks – when we have this information, we can provide you with better technical assistance should problems occur. Logs of such transmissions are usually held for a very short time – a few days at most – and are not used for any business, non-technical purposes whatsoever.</p><p>This app in certain modes also features OPTIONAL cloud and score reporting features. You do not need to use these cloud features to use this app – it is entirely optional. If you choose to use these features, it will open up possibilities including: storing your saved sessions on our servers, tracking your progress across devices, sharing your study progress with organizations/people that you explicitly nominate (such as instructors and schools), and similar features directly pertinent to the use of this app (the exact specifics vary slightly between versions of these apps). Use of these features requires you signing up with a real email address that we may use to communicate with you about important updates and to let you know about related opportunities. In practice, we do this very sparingly and we always provide links for you to remove yourself from such notifications. </p>";

                    return GetTextOrDefault(nameof(MOBILE_PRIVACY_POLICY_BODY), text);
                }
            }
            /// <summary>
            /// Reads the last-modified stamp of the MOBILE_PRIVACY_POLICY_BODY row, not a row named
            /// after this property. It falls back to a fixed date parsed from a literal with
            /// DateTime.Parse, which uses the current culture.
            /// </summary>
            public static DateTime MOBILE_PRIVACY_POLICY_LASTMOD => GetLastModOrDefault(nameof(MOBILE_PRIVACY_POLICY_BODY), DateTime.Parse("01-01-2000"));
            /// <summary>
            /// Looks up its own name; only the row's LASTMOD is read, never its text.
            /// </summary>
            public static DateTime MOBILE_TRANSFER_LASTMOD => GetLastModOrDefault(nameof(MOBILE_TRANSFER_LASTMOD), DateTime.Parse("01-01-2000"));
            public static string RESET_PROGRESS_CONFIRMATION => GetTextOrDefault(nameof(RESET_PROGRESS_CONFIRMATION), "Resetting your progress here will remove all of your past study history. This operation cannot be undone. Are you sure you want to reset your progress?");
            public static string LOAD_AUTOSAVED_SESSION_CONFIRMATION => GetTextOrDefault(nameof(LOAD_AUTOSAVED_SESSION_CONFIRMATION), "Your session was interrupted the last time. Do you want to continue where you left off?");
            #endregion

            /// <summary>
            /// Not cached: each call queries TEXTCONST. A missing row and a row with a null LASTMOD
            /// both return defaultDateTime.
            /// </summary>
            private static DateTime GetLastModOrDefault(string textConstantName, DateTime defaultDateTime)
            {
                DateTime? lastMod = Instance.GetTextConstantLastMod(textConstantName);
                if (lastMod != null)
                {
                    return lastMod.Value;
                }
                else
                {
                    return defaultDateTime;
                }
            }
            /// <summary>
            /// Returns the stored text unless it is null, empty or whitespace. GetTextConstant
            /// caches an empty result, so the default keeps being chosen until ResetMemoization,
            /// and the default itself is never stored.
            /// </summary>
            private static string GetTextOrDefault(string textConstantName, string defaultText)
            {
                var text = Instance.GetTextConstant(textConstantName);

                if (string.IsNullOrWhiteSpace(text))
                {
                    text = defaultText;
                }

                return text;
            }
            /// <summary>
            /// Resolves a constant from a runtime string. The database is tried first with the name
            /// upper-cased. When that gives nothing, reflection looks for a public property of
            /// exactly that name, case-sensitively, and returns its value, which brings in that
            /// property's fallback or post-processing. ForName("OK_LABEL") with no row returns
            /// "OK". An unknown name, or a property of another type such as string[] or DateTime,
            /// returns an empty string.
            /// </summary>
            public static string ForName(string name)
            {
                var text = Instance.GetTextConstant(name);
                if (string.IsNullOrWhiteSpace(text))
                {
                    // GetProperty without binding flags finds public static and instance
                    // properties and matches the name case-sensitively. GetValue(null) works here
                    // because the properties are static.
                    var prop = typeof(RalreviaHelper.TextConstants).GetProperty(name);
                    text = prop?.GetValue(null) as string ?? string.Empty;
                }
                return text;
            }
            #region mobile new app transition
            /// <summary>
            /// Stored HTML wins; otherwise the literal transition notice.
            /// </summary>
            public static string MOBILE_NEWAPP_BODY
            {
                get
                {
                    var text = @"<p>The app that you are now using is being replaced with a unified, improved app. This app will soon go away.</p><br><p>Good news! Your license information has been succesfully transferred via iCloud. If you haven't already, you should right now get and start using the new app.</p><br><p>Once you get the app and verify that you have accessed to your purchased content there, you can safely delete this app from this device.</p><br>";

                    return GetTextOrDefault(nameof(MOBILE_NEWAPP_BODY), text);
                }
            }

            public static string MOBILE_NEWAPP_BODY_NOICLOUD
            {
                get
                {
                    // Verbatim string spanning several source lines: its line breaks and leading
                    // spaces are part of the text.
                    var text = @"<p>The app that you are now using is being replaced with a unified, improved app. This app will soon go away.</p><p>IMPORTANT: In order to transfer your purchased products
                        to the new app, this app needs to have access to your
                        iCloud settings. Your license information will be
                        temporarily stored there to enable transfer of your
                        purchased licenese to the new app. This app will not
                        access any other files or items that you may otherwise
                        have stored in iCloud. If you do not do this, you may
                        lose access to your purchased content on this and future
                        devices.</p><p>To enable iCloud access for this app.</p><p>1.Go to iOS settings</p><p>2.Click iCloud</p><p>3.Scroll down to the list of apps there.Turn iCloud settings ""on"" for this app and iCloud Drive.</p><p>4.Click the button below once you have done this</p>";

                    return GetTextOrDefault(nameof(MOBILE_NEWAPP_BODY_NOICLOUD), text);
                }
            }

            /// <summary>
            /// Reads the key MOBILE_NEWAPP_BODY_NOICLOUD_TRY, which differs from the property name.
            /// </summary>
            public static string MOBILE_NEWAPP_BODY_NOICLOUD_ALERT
            {
                get
                {
                    var text = @"That did't seem to work. Please click ""ok"" to try again, or ""cancel"" to skip this step.If you skip this, however, you may lose access to this purchased content on future devices.";

                    return GetTextOrDefault("MOBILE_NEWAPP_BODY_NOICLOUD_TRY", text);
                }
            }

            /// <summary>
            /// Same fallback rule.
            /// </summary>
            public static string MOBILE_NEWAPP_TITLE
            {
                get
                {
                    var text = @"<p>Your program is out of date.</p>";

                    return GetTextOrDefault(nameof(MOBILE_NEWAPP_TITLE), text);
                }
            }
            #endregion
            #region other apps
            /// <summary>
            /// Lines of pipe-separated fields that name properties below: icon, title, subtitle and
            /// store link. The RR_OFI properties are defined but absent from the default structure,
            /// so they appear only if a stored structure names them.
            /// </summary>
            public static string OTHERAPPS_STRUCTURE
            {
                get
                {
                    var result = Instance.GetTextConstant(nameof(RalreviaHelper.TextConstants.OTHERAPPS_STRUCTURE));

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = "CONTAINER_SAFELOG_ICON|SAFELOG_TITLE|SAFELOG_SUBTITLE|SAFELOG_URL_IOS" + Environment.NewLine +
                                 "CONTAINER_SIMPLATES_ICON|SIMPLATES_TITLE|SIMPLATES_SUBTITLE|SIMPLATES_URL_IOS";
                    }

                    return result;
                }
            }

            /// <summary>
            /// Each field of an other-apps entry falls back to a literal when no row exists.
            /// </summary>
            public static string CONTAINER_RR_OFI_ICON => GetTextOrDefault(nameof(CONTAINER_RR_OFI_ICON), "rideready");
            public static string RR_OFI_TITLE => GetTextOrDefault(nameof(RR_OFI_TITLE), "RideReady FAA");
            public static string RR_OFI_SUBTITLE => GetTextOrDefault(nameof(RR_OFI_SUBTITLE), "Practical Test (Checkride)");
            public static string RR_OFI_URL_IOS => GetTextOrDefault(nameof(RR_OFI_URL_IOS), "https://apps.apple.com/us/app/faa-cfi-flight-instructor-prep/id381232726");

            public static string CONTAINER_SAFELOG_ICON => GetTextOrDefault(nameof(CONTAINER_SAFELOG_ICON), "safelog");
            public static string SAFELOG_TITLE => GetTextOrDefault(nameof(SAFELOG_TITLE), "Safelog");
            public static string SAFELOG_SUBTITLE => GetTextOrDefault(nameof(SAFELOG_SUBTITLE), "FAA and EASA Pilot Logbook System");
            public static string SAFELOG_URL_IOS => GetTextOrDefault(nameof(SAFELOG_URL_IOS), "https://apps.apple.com/us/app/safelog-pilot-logbook/id411409786");

            public static string CONTAINER_SIMPLATES_ICON => GetTextOrDefault(nameof(CONTAINER_SIMPLATES_ICON), "simplates");
            public static string SIMPLATES_TITLE => GetTextOrDefault(nameof(SIMPLATES_TITLE), "Simplates X");
            public static string SIMPLATES_SUBTITLE => GetTextOrDefault(nameof(SIMPLATES_SUBTITLE), "Approach plates for flight simulators");
            public static string SIMPLATES_URL_IOS => GetTextOrDefault(nameof(SIMPLATES_URL_IOS), "https://apps.apple.com/us/app/simplates/id506635223");

            /// <summary>
            /// Same fallback rule.
            /// </summary>
            public static string OTHERAPPS_TITLE => GetTextOrDefault(nameof(OTHERAPPS_TITLE), "Other Apps");
            public static string OTHERAPPS_SUBTITLE => GetTextOrDefault(nameof(OTHERAPPS_SUBTITLE), "Take a look at our other cool apps for your device");
            #endregion
            #region delete account
            /// <summary>
            /// HTML default; the stored value replaces it entirely when present.
            /// </summary>
            public static string DELETE_ACCOUNT_CONFIRMATION => GetTextOrDefault(nameof(DELETE_ACCOUNT_CONFIRMATION), "<p>Are you sure you want to delete your account? This action is irreversible and will delete all your data, including personal information associated with this account.</p><ul><li> Your personal data will be deleted.</li><li> You cannot recover your account.</li><li> All associated data will be removed.</li></ul><p> If you are sure, click \"Delete Account\". Otherwise, click \"Cancel\".</p>");
            /// <summary>
            /// Carries a [%email%] placeholder that this class does not fill.
            /// </summary>
            public static string DELETE_ACCOUNT_CONFIRMATION2ND => GetTextOrDefault(nameof(DELETE_ACCOUNT_CONFIRMATION2ND), "<p>Warning: you are abolut to PERMANENTLY delete your [%email%] account from our cloud systems. This will PERMANENTLY remove you and your data from our systems. THIS CANNOT BE UNDONE UNDER ANY CIRCUMSTANCES. If you are absolutely sure you want to do this, please tick the box below and click \"Yes, delete account now\".</p>");
            /// <summary>
            /// Fixed text with no lookup.
            /// </summary>
            public static string DELETE_ACCOUNT_CONFIRMATIONCHECKED => "I understand that my data will be deleted from Raldavia' cloud system and that this cannot be undone.";
            public static string DELETE_ACCOUNT_SUCCESSFULL => GetTextOrDefault(nameof(DELETE_ACCOUNT_SUCCESSFULL), "<p> Your account has been successfully deleted.All your personal data has been removed from our system. Thank you for using our service.</p>");
            #endregion
        }
        #endregion
        #region globals
        /// <summary>
        /// Maps a trimmed, upper-case image name to its written file path. Empty paths are cached
        /// too, so a missing image is not searched again until ResetMemoization. Keys hold no group
        /// or test, so the first resolution stays for the instance's lifetime.
        /// </summary>
        private Dictionary<string, string> imageFileNameCache;
        /// <summary>
        /// Maps a trimmed, upper-case constant name to its expanded value, empty results included.
        /// It is written for every name, but entries for names in textConstantsIgnoreCache are
        /// never read back.
        /// </summary>
        private Dictionary<string, string> textConstantCache;
        /// <summary>
        /// Names here are always re-queried. They are written in upper case because GetTextConstant
        /// checks this set against the normalized name.
        /// </summary>
        private HashSet<string> textConstantsIgnoreCache = new HashSet<string> { "NUMBER_OF_QUESTIONS", "ALLOWED_MINUTES", "PASSINGPERCENTAGE" };
        /// <summary>
        /// Maps a trimmed, upper-case sound name to its written file path, empty paths included.
        /// </summary>
        private Dictionary<string, string> soundFileNameCache;
        /// <summary>
        /// Matches {{{NAME}}} with optional inner whitespace. \w allows only letters, digits and
        /// underscore, so a key containing a hyphen, such as HELP_QuestionStacks-Title, cannot be
        /// embedded this way.
        /// </summary>
        private Regex rxEmbeddedConstant;
        /// <summary>
        /// Column list shared by every IMAGES query. The trailing space lets callers append a WHERE
        /// clause directly.
        /// </summary>
        private string baseSql = "SELECT ID, GroupID, TestID, ImageName, FileName, BinImage FROM IMAGES ";
        #endregion
        #region Private functions

        /// <summary>
        /// Private, so the only instance comes from the Instance property.
        /// </summary>
        private RalreviaHelper()
        {
            imageFileNameCache = new Dictionary<string, string>();
            textConstantCache = new Dictionary<string, string>();
            soundFileNameCache = new Dictionary<string, string>();
            // Example: in "Pass at {{{ PASSINGPERCENTAGE }}}%", group 1 captures PASSINGPERCENTAGE
            // and the match covers the braces and spaces.
            rxEmbeddedConstant = new Regex(@"\{\{\{\s*(\w+)\s*\}\}\}");
        }

        /// <summary>
        /// Returns LASTMOD of the most specific matching row, or null when no row exists in any
        /// searched database or the column is null. Not cached.
        /// </summary>
        public DateTime? GetTextConstantLastMod(string textConstantName)
        {
            DateTime? lastMod = null;
            TextConstantListEntry[] data = GetEntriesForTextConstantName(textConstantName);
            if (data.Length > 0)
            {
                lastMod = data[0].LastMod;
            }
            return lastMod;
        }

        /// <summary>
        /// Entry point for all text lookups; nesting depth starts at 0.
        /// </summary>
        private string GetTextConstant(string pTextConstantName)
        {
            return GetTextConstant(pTextConstantName, 0);
        }

        /// <summary>
        /// Normalizes the name, serves it from the cache when allowed, and otherwise queries the
        /// most specific row, expands embedded constants recursively and caches the result. A null,
        /// empty or whitespace name returns an empty string without a query.
        /// </summary>
        private string GetTextConstant(string textConstantName, int currentDepth)
        {
            string result = string.Empty;

            // Trim and upper-case, so "taking ", "Taking" and "TAKING" share one cache entry and
            // one query key.
            textConstantName = (textConstantName ?? string.Empty).Trim().ToUpperInvariant();
            if (textConstantName != string.Empty)
            {
                // Names in the ignore set skip the cache even when an entry exists, so they always
                // reach the database.
                if (textConstantCache.ContainsKey(textConstantName) && !textConstantsIgnoreCache.Contains(textConstantName))
                {
                    result = textConstantCache[textConstantName];
                }
                else
                {
                    TextConstantListEntry[] data = GetEntriesForTextConstantName(textConstantName);
                    if (data.Length > 0)
                    {
                        // The query orders group- and test-specific rows before generic ones, so
                        // element 0 is the most specific value.
                        result = data[0].ConstValue;
                    }

                    // Expansion runs only on non-empty text.
                    if (result != string.Empty)
                    {
                        // Depths 0 through 5 expand, so six nested levels resolve. Example: A
                        // holds {{{B}}} and B holds {{{C}}}; A at depth 0 fetches B at depth 1,
                        // which fetches C at depth 2. A self-referencing constant recurses down to
                        // depth 6, where the token is stripped, and then unwinds.
                        if (currentDepth <= 5)
                        {
                            // some text constants can have embedded other constants that need replacing, like this: {{{CONSTANT_NAME}}}
                            foreach (Match nextMatch in rxEmbeddedConstant.Matches(result))
                            {
                                // Replace swaps every occurrence of the matched token at once. A
                                // later match of the same token then finds nothing to replace, and
                                // its lookup is answered from the cache, since the nested call
                                // cached it.
                                result = result.Replace(nextMatch.Value, GetTextConstant(nextMatch.Groups[1].Value, currentDepth + 1));
                            }
                        }
                        else
                        {
                            // Past the depth limit, any remaining tokens are removed instead of
                            // resolved.
                            result = rxEmbeddedConstant.Replace(result, string.Empty);
                        }
                    }

                    textConstantCache[textConstantName] = result;
                }
            }

            return result;
        }

        /// <summary>
        /// Uncached query for every row of a constant, most specific first. It searches the current
        /// database, then each installed group's database until one returns rows.
        /// </summary>
        private static TextConstantListEntry[] GetEntriesForTextConstantName(string textConstantName)
        {
            TextConstantListEntry[] data;
            // Ordering by GROUPID then TESTID, both descending, puts specific rows first. For
            // group 7 and test 3, the rows (7,3), (7,0), (0,3) and (0,0) come back in that order.
            string query = new StringBuilder()
                .AppendLine("SELECT GROUPID, TESTID, CONSTVALUE, LASTMOD")
                .AppendLine("FROM TEXTCONST")
                .AppendLine("WHERE CONSTNAME LIKE ? ")
                .AppendLine("AND (GROUPID=? OR GROUPID=0) ")
                .AppendLine("AND (TESTID=? OR TESTID=0) ")
                .AppendLine("ORDER BY GROUPID DESC, TESTID DESC")
                .ToString();

            // Any failure reading the session's test id leaves 0, which limits matches to rows for
            // all tests.
            int currentTestId = 0;
            try
            {
                currentTestId = SessionManager.Current.TestId;
            }
            catch { }

            // try to retrieve a value searching first the default database(unified content)
            data = DSDatabase.RunQuery<TextConstantListEntry>(query, textConstantName, Setting.GroupId, currentTestId);

            // Fallback to the other installed groups runs only when the current database returned
            // nothing.
            if (data.Length == 0)
            {
                // if nothing found in the default database then search in other installed groups
                foreach (var installedGroup in Group.GetInstalled())
                {
                    // Rebinds the GROUP_TEMP context to this group's main database before querying
                    // it.
                    DSDatabase.SetDB(installedGroup.MainDbName, "GROUP_TEMP", false);
                    // Passes 0 for group and test, so in that database only rows meant for every
                    // group and test qualify.
                    data = DSDatabase.Context["GROUP_TEMP"].RunQuery<TextConstantListEntry>(query, textConstantName, 0, 0);
                    if (data.Length > 0)
                    {
                        // Stops at the first database that has a matching row; later groups are
                        // not consulted.
                        break;
                    }
                }
            }
            // An empty array when nothing matched anywhere; callers check Length before reading
            // element 0.
            return data;
        }

        /// <summary>
        /// Uncached single-row query by id; an empty string when no row exists.
        /// </summary>
        private string GetImageName(int id)
        {
            var entry = DSDatabase.RunSingleQuery<ImageListEntry>(baseSql + "WHERE ID=? ", id);

            return entry?.ImageName ?? string.Empty;
        }

        /// <summary>
        /// Name-based image path lookup: cache, then database rows written to disk, then the asset
        /// folder. The outcome, including an empty one, is cached under the normalized name.
        /// </summary>
        private string GetImageFileName(string imageName)
        {
            string result = string.Empty;

            imageName = (imageName ?? string.Empty).Trim().ToUpperInvariant();
            if (imageName != string.Empty)
            {
                // A cached empty string also returns here, so failed lookups are not retried.
                if (imageFileNameCache.ContainsKey(imageName))
                {
                    result = imageFileNameCache[imageName];
                }
                else
                {
                    // Element 0 is the most specific and newest row, as ordered by
                    // GetEntriesForImageName.
                    ImageListEntry[] indexList = GetEntriesForImageName(imageName);
                    if (indexList.Length > 0)
                    {
                        // we found it in Ralrevia database
                        result = GetImageFromRalreviaDb(indexList.First());
                    }
                    else
                    {
                        // if not found in Ralrevia database, search in the Assets folder
                        // most typically used for PDF test Help icons and BOLT icon
                        result = GetImageFromAssets(imageName);
                    }
                    // Cached even when empty.
                    imageFileNameCache[imageName] = result;
                }
            }

            return result;
        }

        /// <summary>
        /// Writes a row's bytes to a file in the images folder and returns its path. It returns an
        /// empty string when the row lacks a name, an extension or bytes, or when the write fails.
        /// </summary>
        private string GetImageFromRalreviaDb(ImageListEntry entry)
        {
            string result = string.Empty;

            // Takes the extension of FileName, strips its dot and lower-cases it: "fig.PNG"
            // becomes "png". A missing or extension-less FileName gives an empty type, and no file
            // is written.
            string fileType = (!string.IsNullOrWhiteSpace(entry.FileName) ? Path.GetExtension(entry.FileName) : string.Empty).Trim().TrimStart(new char[] { '.' }).ToLowerInvariant();
            // Builds absolute id + upper-case name + "." + type, so id -42, name "chk" and type
            // "png" give "42CHK.png". Math.Abs keeps a minus sign out of the name, and the id
            // prefix keeps rows with the same name apart.
            string fileName = !string.IsNullOrWhiteSpace(entry.ImageName) && (fileType != string.Empty) ? string.Format("{0}{1}.{2}", Math.Abs(entry.ID), entry.ImageName.ToUpperInvariant(), fileType) : string.Empty;
            if ((fileName != string.Empty) && (entry.BinImage != null))
            {
                // The name goes through CleanFileName before being joined to the images folder
                // path.
                result = ApplicationData.Instance.GetFullPathInRalreviaImagesFolder(fileName.CleanFileName());
                try
                {
                    // Overwrites any existing file on each call; id lookups, which are uncached,
                    // rewrite it every time.
                    DSFile.WriteAllBytes(result, entry.BinImage);
                    ApplicationData.Instance.SpecialTreatmentForFileCreatedInDataFolder(result);
                }
                catch (Exception)
                {
                    // Any exception during the write or the follow-up step yields an empty path;
                    // for name lookups, the caller caches that empty path.
                    result = string.Empty;
                }
            }

            return result;
        }

        /// <summary>
        /// Copies a PNG from the bundled assets into the images folder and returns the copy's path,
        /// or an empty string when the asset is absent or the copy fails.
        /// </summary>
        private string GetImageFromAssets(string imageName)
        {
            string result = string.Empty;

            // Only PNG is tried. The name arrives upper-cased from GetImageFileName, so the asset
            // must exist under that upper-case name.
            string fileType = "png";
            string fileName = imageName + "." + fileType;
            string assetFile = ApplicationData.Instance.GetFullPathInAssetsFolder(Path.Combine("raldavia", "Images", fileName));
            try
            {
                // A missing asset returns before anything is copied.
                if (!DSFile.Exists(assetFile))
                {
                    return string.Empty;
                }
                result = ApplicationData.Instance.GetFullPathInRalreviaImagesFolder(fileName.CleanFileName());
                // true overwrites an existing copy.
                DSFile.Copy(assetFile, result, true);
                ApplicationData.Instance.SpecialTreatmentForFileCreatedInDataFolder(result);
            }
            catch (Exception)
            {
                result = string.Empty;
            }

            return result;
        }

        /// <summary>
        /// Uncached query for image rows by name, most specific and newest first. It searches the
        /// current database, then each installed group's database until one returns rows.
        /// </summary>
        private ImageListEntry[] GetEntriesForImageName(string imageName)
        {
            ImageListEntry[] indexList;

            // Rows with PICTYPE=3 qualify whatever their group. LASTMOD DESC breaks ties, so among
            // rows with the same group and test the newest comes first.
            string query = new StringBuilder()
                .AppendLine(baseSql)
                .AppendLine("WHERE trim(IMAGENAME) LIKE ? ")
                .AppendLine("AND (GROUPID=? OR GROUPID=0 OR PICTYPE=3) ")
                .AppendLine("AND (TESTID=? OR TESTID=0) ")
                .AppendLine("ORDER BY GROUPID DESC, TESTID DESC, LASTMOD DESC")
                .ToString();

            // Test id is read before group id. If reading the test id throws, both stay 0; if only
            // the group read throws, the test id is already set.
            int currentTestId = 0;
            int currentGroupId = 0;
            try
            {
                currentTestId = SessionManager.Current.TestId;
                currentGroupId = SessionManager.Current.GroupId;
            }
            catch { }

            // try to retrieve a value from the Questions database
            indexList = DSDatabase.RunQuery<ImageListEntry>(query, imageName, currentGroupId, currentTestId);

            if (indexList.Length == 0)
            {
                // if nothing found in the default database then search in other installed groups
                foreach (var installedGroup in Group.GetInstalled())
                {
                    // Rebinds GROUP_TEMP to each installed group's database in turn.
                    DSDatabase.SetDB(installedGroup.MainDbName, "GROUP_TEMP", false);
                    // Group and test 0 restrict matches to generic rows, plus any PICTYPE=3 row.
                    indexList = DSDatabase.Context["GROUP_TEMP"].RunQuery<ImageListEntry>(query, imageName, 0, 0);
                    if (indexList.Length > 0)
                    {
                        break;
                    }
                }
            }

            return indexList;
        }

        /// <summary>
        /// Uncached: each call re-reads the row and rewrites its file. It returns an empty string
        /// when no row exists.
        /// </summary>
        private string GetImageFileName(int id)
        {
            var entry = DSDatabase.RunSingleQuery<ImageListEntry>(baseSql + "WHERE ID=? ", id);

            return entry == null ? string.Empty : GetImageFromRalreviaDb(entry);
        }

        /// <summary>
        /// Case-insensitive in effect, because the name is upper-cased before the LIKE query. No
        /// group, test or order filter applies, and nothing is cached.
        /// </summary>
        public string GetBase64Image(string name)
        {
            name = name.Trim().ToUpperInvariant();
            var entry = DSDatabase.RunSingleQuery<ImageListEntry>(baseSql + "WHERE trim(IMAGENAME) LIKE ? ", name);
            return GetBase64Image(entry);
        }

        /// <summary>
        /// Reads the row by id and returns its bytes as base64, uncached.
        /// </summary>
        public string GetBase64Image(int id)
        {
            var entry = DSDatabase.RunSingleQuery<ImageListEntry>(baseSql + "WHERE ID=? ", id);
            return GetBase64Image(entry);
        }

        /// <summary>
        /// Shared tail of both base64 lookups: a null row or null bytes return an empty string.
        /// </summary>
        private string GetBase64Image(ImageListEntry entry)
        {
            if (entry?.BinImage == null)
            {
                return string.Empty;
            }

            return Convert.ToBase64String(entry.BinImage);
        }

        /// <summary>
        /// Expands two token forms in HTML. &lt;%NAME%&gt; becomes a bare image URL, and
        /// {{prefixNNN}} becomes a full img tag for image id NNN. The scheme argument chooses local
        /// file-scheme URLs over inline base64.
        /// </summary>
        public string RenderEmbededImages(string html, string schemeName = "")
        {
            var result = html;
            // Letters, digits and underscore between <% and %>. Any such token is treated as an
            // image name, which is why TAKINGHTML replaces its URL tokens before calling this.
            var rx1 = new Regex(@"<%([A-Za-z0-9_]+)%>");
            var m1 = rx1.Matches(result);

            foreach (Match nextMatch in m1)
            {
                if (nextMatch.Groups != null && nextMatch.Groups.Count > 1)
                {
                    // Upper-cased so the name matches the normalized cache keys and stored names.
                    string imageName = nextMatch.Groups[1].Value.Trim().ToUpperInvariant();
                    if (!string.IsNullOrEmpty(imageName))
                    {
                        var replacement = string.Empty;

                        if (schemeName != string.Empty)
                        {
                            // Uses the cached file path, so the image file is written on first
                            // use, then converted by ToSchemeUrl with the given scheme.
                            replacement = RalreviaHelper.Images.ForName(imageName).ToSchemeUrl(schemeName);
                        }
                        else
                        {
                            // Inline form: <img src="<%CHECKMARK%>"> becomes <img
                            // src="data:image/png;base64,…">, with an empty payload when the image
                            // is missing.
                            var base64 = RalreviaHelper.Images.ToBase64(imageName);
                            replacement = string.Format(base64SrcTemplate, base64);
                        }

                        // Replaces every occurrence of the token with the bare URL, so the token
                        // must sit where a URL is expected, such as inside src.
                        result = result.Replace(nextMatch.Value, replacement);
                    }
                }
            }

            // Letters followed by digits inside double braces; the letter prefix is ignored and
            // the digits are the image id. "{{fig12}}" refers to id 12.
            var rx2 = new Regex(@"\{\{([A-Za-z]+)(\d+)\}\}");
            var m2 = rx2.Matches(result);

            foreach (Match nextMatch in m2)
            {
                if (nextMatch.Groups != null && nextMatch.Groups.Count > 1)
                {
                    int imageId;
                    // A number too large for int, such as "{{x99999999999}}", fails TryParse and
                    // becomes 0.
                    if (!int.TryParse(nextMatch.Groups[2].Value, out imageId))
                    {
                        imageId = 0;
                    }
                    // Id 0, whether parsed or from a failed parse, leaves the token in the text
                    // unchanged.
                    if (imageId != 0)
                    {
                        var replacement = string.Empty;

                        if (schemeName != string.Empty)
                        {
                            replacement = RalreviaHelper.Images.ForId(imageId);
                            replacement = replacement.ToSchemeUrl(schemeName);
                        }
                        else
                        {
                            var base64 = RalreviaHelper.Images.ToBase64(imageId);
                            replacement = string.Format(base64SrcTemplate, base64);
                        }

                        // Unlike the <%NAME%> form, the token is replaced by a complete img tag
                        // with an empty alt.
                        result = result.Replace(nextMatch.Value, string.Format(@"<img alt="""" src=""{0}"">", replacement));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Finds a sound row by name, writes its bytes to a file and returns the path, caching the
        /// outcome, including an empty one, under the normalized name.
        /// </summary>
        private string GetSoundFileName(string soundName)
        {
            string result = string.Empty;

            soundName = (soundName ?? string.Empty).Trim().ToUpperInvariant();
            if (soundName != string.Empty)
            {
                if (soundFileNameCache.ContainsKey(soundName))
                {
                    result = soundFileNameCache[soundName];
                }
                else
                {
                    // Group-specific rows sort before generic ones, and element 0 is used. There
                    // is no test filter and no fallback to the other installed groups.
                    var indexList = DSDatabase.RunQuery<SoundEntry>("SELECT ID, ImageName, FileName, BinData FROM BINARYDATA WHERE IMAGENAME LIKE ? AND (GROUPID=? OR GROUPID=0) ORDER BY GROUPID DESC", soundName, Setting.GroupId, 0);
                    if (indexList.Length > 0)
                    {
                        var entry = indexList[0];

                        string fileType = (!string.IsNullOrWhiteSpace(entry.FileName) ? Path.GetExtension(entry.FileName) : string.Empty).Trim().TrimStart(new char[] { '.' }).ToLowerInvariant();
                        // The name is the upper-case stored name plus the lower-case extension,
                        // with no id prefix: name "correct" with file "x.WAV" gives "CORRECT.wav".
                        string fileName = !string.IsNullOrWhiteSpace(entry.ImageName) && (fileType != string.Empty) ? entry.ImageName.ToUpperInvariant() + "." + fileType : string.Empty;
                        if ((fileName != string.Empty) && (entry.BinData != null))
                        {
                            // Written to the images folder path helper, and not passed through
                            // CleanFileName as image names are.
                            result = ApplicationData.Instance.GetFullPathInRalreviaImagesFolder(fileName);
                            try
                            {
                                DSFile.WriteAllBytes(result, entry.BinData);
                                ApplicationData.Instance.SpecialTreatmentForFileCreatedInDataFolder(result);
                            }
                            catch (Exception)
                            {
                                // A failed write yields an empty path, which is cached below.
                                result = string.Empty;
                            }
                        }
                    }
                    // Cached even when empty, so a missing sound is not searched again until
                    // ResetMemoization.
                    soundFileNameCache[soundName] = result;
                }
            }

            return result;
        }
        #endregion
        #region singleton impl

        /// <summary>
        /// Backing field for the lazily built shared instance; null until first use and after
        /// ResetMemoization.
        /// </summary>
        private static RalreviaHelper instance;
        /// <summary>
        /// Private, so only this class and its nested classes reach the caches. The instance is
        /// built on the first access.
        /// </summary>
        private static RalreviaHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RalreviaHelper();
                }
                return instance;
            }
        }

        /// <summary>
        /// Discards the shared instance, so the next access builds a new one with empty caches.
        /// Because cache keys hold no group or test, lookups see different group, test or database
        /// content only after this call. Files already written to disk are left in place.
        /// </summary>
        public static void ResetMemoization()
        {
            instance = null;
        }
        #endregion
    }
}
