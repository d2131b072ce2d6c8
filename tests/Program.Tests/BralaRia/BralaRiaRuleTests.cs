/*
 * Tests the rules beneath the editor's jobs directly, with no form involved. Find matching is
 * controlled by the static SEARCH_CASSE and SEARCH_WORDONLY flags. The internal Colorer turns
 * field numbers into RTF. Modele splits template text into sections, either tagged or framed. Fcts
 * rebuilds the letter from the ticked sections and recognises shipped templates. The class sits in
 * the shared collection because it sets Global fields that the job tests also use.
 */
using System.IO;
using BralaRia.Gestion;
using BralaRia.Keys;
using BralaRia.Search;
using Xunit;
using Global = BralaRia.Static.CtlVariables.Global;

namespace Program.Tests.BralaRia
{
    /// <summary> The find rules and the template-section rules the editor's jobs rest on </summary>
    [Collection("BralaRia")]
    public class BralaRiaRuleTests
    {
        [Fact]
        public void Find_follows_match_case_and_whole_word()
        {
            var find = new Find();
            const string text = "Tax, tax and taxes";
            Global.SEARCH_CASSE = false;
            Global.SEARCH_WORDONLY = false;
            // Both texts are cleaned while case is ignored. Whole word is turned on only
            // afterwards, so it applies when Index_Get_All runs.
            string t = find.Clean_Text(text), s = find.Clean_Text("Tax");
            Global.SEARCH_WORDONLY = true;
            // "Tax" at 0 and "tax" at 5 match whole words, while "taxes" at 9 does not.
            Assert.Equal(new[] { 0, 5 }, find.Index_Get_All(t, s));

            Global.SEARCH_CASSE = true;
            Assert.Equal(new[] { 0 }, find.Index_Get_All(find.Clean_Text(text), find.Clean_Text("Tax")));
            // Both flags are static, so they are put back for the other tests.
            Global.SEARCH_CASSE = false;
            Global.SEARCH_WORDONLY = false;
        }

        [Fact]
        public void Fields_whose_number_starts_another_are_coloured_once()
        {
            // Colorer is not public, so it is reached by name through the assembly and called as a
            // static method.
            var colorer = typeof(Fcts).Assembly.GetType("BralaRia.Doc.Colorer");
            var rtf = (string)colorer.GetMethod("Color_Document").Invoke(null, new object[] { "%1 and %12", "Arial" });
            // "%12" must be coloured as one field, not as "%1" followed by "2".
            Assert.EndsWith("\\cf3 %1\\cf0  and \\cf3 %12\\cf0 \\cf0\\par ", rtf);
        }

        [Fact]
        public void Tagged_template_sections_a_new_letter_starts_with_the_header_only()
        {
            // Tagged sections begin with %*@BASIC or %*@ADVANCED and end with %*@END. The header
            // before the first tag becomes section 0.
            var m = new Modele("x", "%*ANSI header\n%*@END\n%*@BASIC One\ntext one\n%*@END\n%*@ADVANCED Two\ntext two\n%*@END\n", true);
            Assert.Equal(3, m.lsection.Count);
            Assert.Equal(" One", m.lsection[1].Get_Title());
            // ADVANCED gives mode 3.
            Assert.Equal(3, m.lsection[2].mode);
            Assert.True(m.lsection[0].isCheck);
            Assert.False(m.lsection[1].isCheck);

            var fcts = new Fcts();
            // Only ticked sections are joined, so a new letter holds just the header.
            Assert.Equal("%*ANSI header\n%*@END", fcts.Get_Text_From_Model(m));
            m.lsection[1].isCheck = true;
            m.lsection[1].Set_New("\nedited%*@END");
            // Set_New replaces the text of section 1, and that edited text is what gets joined
            // after the header.
            Assert.Equal("%*ANSI header\n%*@END\nedited%*@END", fcts.Get_Text_From_Model(m));

            var noEnd = new Modele("x", "header\n%*@BASIC A\ntext a\n%*@ADVANCED B\ntext b\n", false);
            // Without %*@END, a section ends at the next tag. The modes are 0 for the header, 1
            // for BASIC and 3 for ADVANCED.
            Assert.Equal(new[] { 0, 1, 3 }, noEnd.lsection.ConvertAll(x => x.mode));
            // The last section's text ends before the final newline.
            Assert.Equal("text b", noEnd.lsection[2].Get_Old());
        }

        [Fact]
        public void Framed_template_sections_take_their_level_from_the_frame()
        {
            // A "====" frame makes a level-1 section and a "------" frame a level-2 one. The
            // "%*ANSI" lines above the first frame become the mandatory header.
            var m = new Modele("x", "%*ANSI T1 2024\n%*    Remember: save\n%* ====\n%* Title A\n%* ====\nbody a\n%* ------\n%* Sub B\n%* ------\nbody b\n", false);
            Assert.Equal(new[] { " File header (mandatory)", " Title A", " Sub B" }, m.lsection.ConvertAll(x => x.Get_Title()));
            Assert.Equal(new[] { 1, 1, 2 }, m.lsection.ConvertAll(x => x.level));
        }

        [Fact]
        public void Saving_over_a_shipped_template_is_recognised_and_the_user_copy_is_named()
        {
            // Reading Resources also runs the job tests' static constructor, so the config folder
            // is set here too.
            Global.DTMAX_PATH = BralaRiaJobTests.Resources;
            var fcts = new Fcts();
            Assert.True(fcts.Is_File_Is_Template("2024", Path.Combine(BralaRiaJobTests.Resources, "dt1wlet.24e")));
            Assert.False(fcts.Is_File_Is_Template("2024", Path.Combine(BralaRiaJobTests.Temp, "dt1wlet.24e")));
            // The same template file does not count as a template for another tax year.
            Assert.False(fcts.Is_File_Is_Template("2023", Path.Combine(BralaRiaJobTests.Resources, "dt1wlet.24e")));
            // The user copy of dt1wlet.24e for a T1 in 2024 is named DT1LET.24E.
            Assert.Equal("DT1LET.24E", fcts.Get_New_File_Name("dt1wlet.24e", "T1", "2024"));
        }
    }
}
