/*
 * Turns one page of markup into three results: structure data written into build.Data, toc nodes
 * added through a TocBuilder, and the layout section that AppendDataItems returns. Each regex
 * match is split into a two-character tag and a value, and a switch on the tag updates state that
 * carries across matches: the pending idbuilder, the two occurs counts and the layout builder's
 * pair and unwrapped flags. A "~U" R block collects an identifier, and the next tag that is not
 * "~Y" or "~T" opens a structure and a section for it. Each "~K" tag goes to ParseKeyword, which
 * opens, fills and closes one keyword structure and its fieldset inside whatever is currently
 * open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Library;

using BRINEMEX.Factory.Objects;
using BRINEMEX.Factory.Builders;
using BRINEMEX.Factory.Source;

using BRINEMEX.Utilities.Tools;

namespace BRINEMEX.Factory.Wigl
{
    
    public partial class WiglFactory
    {
        /// <summary>
        /// Turns one page's markup into structure data on build.Data, toc nodes in indexTocBuilder
        /// and the returned layout. Any tag or sub-code it does not handle throws, so new markup
        /// fails the build instead of being dropped.
        /// </summary>
        private ILayoutSection AppendDataItems(LanguageEnum lang, string sWigl, IPageIndexBuilder build)
        {
            // lastOccurs is set by "~YP", passed to every later keyword and cleared by "~/YP".
            // lastStructureOccurs is set by "~YB", "~YG" or "~YS", used when a pending "~U" block
            // is opened, and cleared by the matching "~/Y" tag.
            short? lastOccurs = null;
            short? lastStructureOccurs = null;

            var data = build.Data;
            // The builder wraps build.Data by reference, so the structure it creates stays on the
            // page builder.
            var structure = new StructureBuilder(ref data);

            var toc = new TocBuilder(indexTocBuilder, lang, build.Toc);
            
            // Every layout piece built below goes into imod, and the method's result is
            // imod.Complete(). The page relevance is set before any section opens.
            var imod = new InterviewBuilder(true);
            imod.AddClass(LayoutStyle.Module);
            imod.Relevance = build.Relevance;

            // Holds the identifier collected from a "~UR" tag. While it is not null, a block is
            // waiting to be opened.
            IdentBuilder idbuilder = null;
            
            foreach(Match wig in this.rgxWigl.Matches(sWigl))
            {
                // For example, a match "~YG3" gives tag "~Y" and val "G3". A match shorter than
                // two characters makes Substring throw.
                string tag = wig.ToString().Substring(0,2);
                string val = wig.ToString().Substring(2);

                //Close off a block. New idblock or new structure;
                if(idbuilder!=null && tag!="~Y" && tag!="~T"){
                    // A structure with an occurs count is addressed by instance 0.
                    if(lastStructureOccurs!=null){
                        idbuilder.AddInstance(0);
                    }

                    // idbuilder is set back to null below, so each collected identifier is opened
                    // at most once.
                    Identifier idc = idbuilder.Complete();

                     // No structure or section is opened for the page's own root identifier.
                     if(build.Data!=null && !IDT.CompareParts(build.Data.ID,idc))
                    {
                        if(!structure.IsNull){
                            // The pending block gets lastStructureOccurs as its max occurs and the
                            // page relevance through RelevanceBuilder.AddEnum.
                            structure.OpenStructure(idc,lastStructureOccurs,RelevanceBuilder.AddEnum(build.Relevance));
                        }

#region Exceptions
                        // These two identifiers get a structure but no layout section.
                        if(!IDT.MatchesCondition(idc,14187,141) && !IDT.MatchesCondition(idc,12002,35)){
                            // A section opened here is closed by "~/YB", "~/YG", "~/YS" or the
                            // exact tag "~UR,G0~/U".
                            imod.OpenSection(idc);
                            imod.AddClass(LayoutStyle.Module);
                        }
#endregion
                    }

                    idbuilder=null;
                }

                switch (tag)
                {
                    case "~V":// bottom reached (value?)
                        if(!val.Contains("E")){
                            break;
                        }
                        
                        int section=0;
                        if(!Int32.TryParse(val.Substring(val.LastIndexOf('E')+1),out section)){
                            break;
                        }
                        break;

                    // An empty value after "~B" makes val[0] throw.
                    case "~B":
                        // Only "~BJ" is accepted.
                        switch(val[0]) {
                            case 'J':
                                imod.AddClass(LayoutStyle.Row);
                                break;
                            default:
                                throw new Exception("Unhandled WIGL.");
                        }
                        break;

                    case "~T":
                        // The first character picks the kind of text, and the rest is the text.
                        // CleanString is applied before the text reaches the layout.
                        switch(val[0])
                        {
                            case 'B':
                            case 'D':
                            case 'F':
                            case 'G':
                            case 'K':
                            case 'M':
                            case 'P':
                            {
                                imod.AddContent(StringParser.CleanString(val.Substring(1)));
                                break;
                            }

                            // An H text becomes the pending pair label. A label still pending is
                            // first written out as plain content, so none is lost.
                            case 'H':
                            {
                                if(imod.FieldPairLabel!=null)
                                  imod.AddContent(imod.FieldPairLabel);
                                imod.FieldPairLabel=StringParser.CleanString(val.Substring(1));

                                break;
                            }

                            case 'T':
                            {
                                 // The Paragraph class is added after the content.
                                 imod.AddContent(StringParser.CleanString(val.Substring(1)));
                                 imod.AddClass(LayoutStyle.Paragraph);
                                break;
                            }

                            default:
                                throw new Exception("Unhandled WIGL: " + val[0]);
                        }
                        break;

                    case "~/":
                        // Closing tags. The first character picks what is closed, and "~/Y" reads
                        // a second character as well.
                        switch(val[0])
                        {   
                            case 'Q':
                            {
                                if(!structure.IsNull){
                                    structure.CloseStructure();
                                }
                                // Closes the section opened by the "~Q" gate tag.
                                imod.CloseSection();
                                break;
                            }

                            // "~/L" and "~/V" are accepted with no action so that they do not
                            // reach the throwing default.
                            case 'L':
                            {
                                break;
                            }

                            case 'Y':
                            {
                                switch(val[1])
                                {
                                    case 'B':
                                    case 'G':
                                    case 'S':
                                    {
                                        // Clears the group count so the next structure does not
                                        // inherit it.
                                        lastStructureOccurs=null;
                                        if(!structure.IsNull){
                                            structure.CloseStructure();
                                        }
                                        imod.CloseSection();
                                        break;
                                    }
                                    case 'P':
                                    {
                                        // Ends a pair started by "~YP". FieldPair 0 sends later
                                        // keywords to the non-pair path in ParseKeyword, and the
                                        // occurs count stops applying.
                                        lastOccurs=null;
                                        imod.FieldPair=0;
                                        break;
                                    }

                                    case 'T':
                                    {
                                        // Ends the unwrapped mode set by "~YT".
                                        imod.Unwrapped=false;
                                        break;
                                    }

                                    default:
                                        throw new Exception("Unhandled WIGL.");
                                }
                                break;
                            }

                            case 'V':
                            {
                                break;
                            }

                            default:
                                throw new Exception("Unhandled WIGL: " + val);
                        }
                        break;

                        
                    case "~L":
                        // "~LG" is accepted with no action, and any other "~L" value throws.
                        if(val[0]=='G'){
                            break;
                        }
                        throw new Exception ("Unhandled WIGL: " + val);

                    case "~U":
                        switch(val[0])
                        {
                            //Univeral Side
                            case 'T':
                                // "~UT" is accepted with no action.
                                break;
                            //Dependancy
                            case 'R':
                            {
                                //NN|~Ua,b~/U for structure changing on new identifiers.
                                if(val=="R,G0~/U")
                                {
                                     if(!structure.IsNull){
                                         structure.CloseStructure();
                                     }
                                    imod.CloseSection();
                                    break;
                                }

                                // The IDs come before the first "~" as a comma list. For example
                                // "R,G12,K3~/U" gives group 12 and instance 3, and the R is
                                // skipped. A non-numeric ID makes Int32.Parse throw.
                                var tIds = val.Substring(0, val.IndexOf("~")).Split(',');
                                // Parts are added in the order they appear in the list. The block
                                // stays pending until a later tag closes it off at the top of the
                                // loop.
                                idbuilder = new IdentBuilder(IdentifierType.Keyword);
                                foreach (string id in tIds)
                                {
                                    // Empty entries, such as those a doubled comma produces, are
                                    // skipped.
                                    if (!string.IsNullOrEmpty(id))
                                    {
                                        switch(id[0])
                                        {
                                            case 'R':
                                                break;

                                            //structure
                                            case 'G':
                                            case 'S':
                                            {
                                                  idbuilder.AddPart(PartKey.Group,Int32.Parse(id.Substring(1)));
                                                  break;
                                            }

                                            //internal, internal from 5x dtm files.
                                            case 'B':
                                            case 'H':
                                            {
                                                idbuilder.AddPart(PartKey.KW,Int32.Parse(id.Substring(1)));
                                                break;
                                            }

                                            case 'I':
                                            case 'K':
                                            {
                                                 idbuilder.AddPart(PartKey.Instance,Int32.Parse(id.Substring(1)));
                                                 break;
                                            }
                                            default:
                                               // Any other prefix letter throws.
                                               throw new Exception("Unhandled WIGL");
                                        }
                                    }
                                }
                                break;
                            }
                            default:
                                throw new Exception("Unhandled WIGL.");
                        }
                        break;

                    //keyword
                    case "~K":
                        // The keyword gets the pair count lastOccurs, not lastStructureOccurs. It
                        // nests inside whatever structure and section are open at this point.
                        ParseKeyword(imod, structure, toc, val, lastOccurs, build);
                        break;

                    case "~Y":
                        // "~Y" tags set counts or modes, and the matching "~/Y" tags clear them.
                        switch(val[0])
                        {   
                            case 'B':
                            case 'G':
                            case 'S':
                            {  
                                // A count that does not parse leaves the previous value in place.
                                if(val.Length>1){
                                    try{
                                        lastStructureOccurs=Int16.Parse(val.Substring(1));
                                    }
                                    catch{
                                        
                                    }
                                }
                                break;
                            }

                            case 'P':
                            {
                                if(val.Length>1){
                                    try{
                                        lastOccurs=Int16.Parse(val.Substring(1));
                                    }
                                    catch{
                                        
                                    }
                                }
                                // Starts a field pair. ParseKeyword fills slot 1, then slot 2.
                                imod.FieldPair=1;
                                break;
                            }

                            case 'T':
                            {
                                // Stays set until "~/YT". ParseKeyword can also change Unwrapped
                                // for a single keyword.
                                imod.Unwrapped=true;
                                break;
                            }

                            default:
                                throw new Exception("Unhandled WIGL.");
                        }
                        break;

                    //client/spouse gate
                    case "~Q":
                    {
                        // Same identifier as gateKW, so page gates line up with the gate added to
                        // the root structure.
                        var gateId=IDT.FromSingle(IdentifierType.Keyword, PartType.Meta, PartKey.KW, gateKWID);
                        if(!structure.IsNull){
                            structure.OpenStructure(gateId,null);
                        }
                        // The section uses the same gate identifier, and "~/Q" closes both the
                        // section and the structure.
                        imod.OpenSection(gateId);
                        imod.AddClass(LayoutStyle.Module);
                        break;
                    }

                    // Other tags, including "~NN" runs, are ignored.
                    default:
                        break;
                }
            }

            // A block still pending when the matches run out is not opened. The structure data has
            // already been written into build.Data through the StructureBuilder.
            return imod.Complete();
        }

        private static IXmlProvider xGetXml=new Utilities.Tools.XmlProvider();
        /// <summary>
        /// Handles one "~K" value: a data ID followed by "~"-separated sub-codes. It builds the
        /// keyword identifier, opens its structure and fieldset, adds inputs, applies each sub-code
        /// to layout.FieldInput (the input added last), stores the finished inputs as structure
        /// values, then closes the toc nodes and the structure. The occurs argument is a local
        /// copy, so changes to it stay inside this call.
        /// </summary>
        private void ParseKeyword(InterviewBuilder layout,StructureBuilder structure,TocBuilder  toc, string wigl, short? occurs, IPageIndexBuilder build)
        {
            // Set by the F sub-code letters A and B. They are read only at the end, to set
            // build.Append.
            bool hasDataRequired=false;
            bool answerNext=false;
            bool isQuestion=false;
            Identifier kwid=null;

            IdentBuilder idb=new IdentBuilder (IdentifierType.Keyword);

            // The first part is the data ID; the rest are sub-codes handled in the loop below.
            string[] parts = wigl.Split('~');
            // parts is never empty, so parts[0] always exists, even for a value that has no "~".
            string dataid = parts[0];

            string setText=null;
            string qtag=null;
            int? instance=null;

            // Q-prefixed IDs are questions. They add no keyword part and open no structure, and
            // the text after '_' becomes the help tag.
            if(dataid.StartsWith("Q")){
                isQuestion = true;
                // IndexOf returns -1 when there is no '_', so the help tag becomes the whole ID.
                // "Q_ABC" gives "ABC", while "Q12" gives "Q12".
                qtag =dataid.Substring(dataid.IndexOf('_')+1);

                // Questions set a toc occurs count of 1.
                toc.SetOccurs(1);
            }
            else{
                isQuestion = false;
                // The number before the first G, E or B is the keyword, e.g. "12345E2" gives
                // keyword 12345 and instance 2.
                int idpart=Int32.Parse(dataid.Split('G','E', 'B')[0]);

                idb.AddPart(PartKey.KW,idpart);
                            
                // Keyword 12921 is excluded from E-instance handling.
                if(dataid.Contains("E") && idpart!=12921)
                {                                    
                    char splitter='E';
                    // Everything after the first E must be numeric. "12345E2" gives 2, but
                    // "12345E2B" would throw.
                    instance=Int32.Parse(dataid.Substring(dataid.IndexOf(splitter)+1,dataid.Length-(dataid.IndexOf(splitter)+1)));

                    // When the open structure is the same keyword, only its instance changes.
                    // Otherwise the field is unwrapped, with 99 occurrences.
                    if(IDT.CompareIdentPart(structure.Pointer.ID,PartKey.KW,idpart)){
                        // The open structure's identifier with this instance added. The structure
                        // takes the new identifier only if it has a Group part, while the layout
                        // always takes it.
                        var id=IDT.FromCombine(structure.Pointer.ID,PartType.Meta,PartKey.Instance,instance);

                        if(IDT.HasPart(structure.Pointer.ID,PartKey.Group)){
                            structure.ChangeIdentifier(id);
                        }
                        
                        layout.ChangeIdentifier(id);
                    }
                    else{
                        // Only this call's copy of occurs changes, and it flows into OpenStructure
                        // and OpenFieldset below.
                        occurs=99;
                        layout.Other=false;
                        layout.Unwrapped=true;
                    }
                }
                else if(dataid.Contains("U")){
                    // Once "U" is found its index is always below Length. An empty remainder after
                    // it makes Int32.Parse throw.
                    if(dataid.IndexOf('U')<dataid.Length){
                        char splitter='U';
                        instance=Int32.Parse(dataid.Substring(dataid.IndexOf(splitter)+1,dataid.Length-(dataid.IndexOf(splitter)+1)));
                    }

                    // Other makes the input index 0 further down. Unlike the E case, the U
                    // instance becomes part of the keyword's own identifier.
                    layout.Other=true;
                    layout.Unwrapped=false;
                    idb.AddPart(PartKey.Instance,instance);
                }
                else{
                    layout.Other=false;
                    layout.Unwrapped=false;
                
                }


                // An occurs count or a "~Z"/"~z" part gives instance 0.
                if(occurs!=null){
                    idb.AddInstance(0);
                }
                else if(wigl.Contains("~Z") || wigl.Contains("~z")){
                    idb.AddInstance(0);
                }
            }

            // For a question, no part was added to idb before Complete.
            kwid = idb.Complete();

            if (!structure.IsNull && !isQuestion)
            {
                // Questions open no structure. A keyword opens one under the current pointer with
                // this call's occurs and the page relevance.
                structure.OpenStructure(kwid,occurs,RelevanceBuilder.AddEnum(build.Relevance));
            }

            //only open a new row once needed for pair. not sure how functions
            if(layout.FieldPair==0 && layout.FieldPairLabel!=null){
                // Outside a pair, a label still pending from "~TH" is written as plain content.
                // Inside a pair it is kept and becomes the fieldset label further down.
                layout.AddContent(layout.FieldPairLabel);
                layout.FieldPairLabel=null;
            }

            // Case 1 opens the fieldset with the first input. Case 2 adds the second input, with
            // index 1 and slot 2, to that same fieldset.
            switch(layout.FieldPair){
                case 1:
                    layout.OpenFieldset(kwid,occurs);
                    layout.AddHelp(IDT.Print(layout.Fieldset.ID));
                    // The first input of a pair takes index 0 when Other is set and 2 otherwise.
                    byte bindex1=(byte)(layout.Other ? 0 : 2);
                    layout.AddInput(bindex1,1);
                    layout.FieldInput.SetInputType(InputType.Paragraph);
                    // FieldPair becomes 2 and is never raised further, so every later keyword
                    // before "~/YP" takes case 2 and adds its input to the same fieldset.
                    layout.FieldPair++;
                    break;
                case 2:
                    layout.AddHelp(IDT.Print(layout.Fieldset.ID));
                    layout.AddInput(1,2);
                    layout.FieldInput.SetInputType(InputType.Paragraph);
                    break;
                default:
                    byte bindex2=1;

                    // A trailing "B" normally selects index 2, but keyword 15079 reverses this.
                    if(IDT.CompareIdentPart(kwid,PartKey.KW,15079)){
                        bindex2=dataid.EndsWith("B") ? (byte)1 : (byte)2;
                    }
                    else{
                        bindex2=dataid.EndsWith("B") ? (byte)2 : (byte)1;
                    }
                    //Log an instance against parent structure.
                    if(layout.Unwrapped){
                        // An unwrapped field's fieldset is keyed on the open structure's
                        // identifier combined with the instance and PartKey.Parent, not on kwid.
                        layout.OpenFieldset(IDT.FromCombine(structure.Pointer.ID,PartType.Meta,PartKey.Instance,instance,PartKey.Parent));
                    }
                    else{
                        layout.OpenFieldset(kwid,occurs);
                    }
                    // Questions use their help tag, and other keywords use the printed fieldset
                    // identifier.
                    layout.AddHelp(qtag??IDT.Print(layout.Fieldset.ID));
                    if(layout.Other){
                        // Other overrides the index chosen from the "B" suffix.
                        bindex2=0;
                    }
                    layout.AddInput(bindex2,1);
                    layout.FieldInput.SetInputType(InputType.Paragraph);
                    break;
            }

            if(layout.FieldPairLabel!=null){
                // The pending pair label becomes the label of the fieldset just opened, and is
                // then cleared.
                layout.AddLabel(layout.FieldPairLabel);
                layout.FieldPairLabel=null;
            }

            // Set by a J sub-code and used only after every sub-code has been applied.
            byte? split=null;
            foreach (string t in parts.Skip(1))
            {
                // Every part needs at least one character, and A and T parts need two, or indexing
                // throws.
                switch(t[0])
                {
                   
                    // "AH" alone removes the help, while "AH123" sets its description to
                    // "kb/123.htm". "AN" builds the same kind of path from the fieldset's keyword
                    // part.
                    case 'A':
                        switch(t[1])
                        {
                           case 'H':
                              {
                                if (t.Length==2)
                                {
                                    layout.RemoveHelp();
                                }
                                else
                                {
                                    layout.FieldHelp.Description=("kb/" + t.Substring(2) + ".htm");
                                }
                                
                                break;
                              }
                           case 'N':
                              {
                                layout.FieldHelp.Description="kb/" + IDT.PrintVal(layout.Fieldset.ID, PartKey.KW) + ".htm";
                                break;
                              }
                           default:
                                throw new Exception("Unhandled WIGL");
                        }
                        break;


                    case 'T':
                        {
                            switch(t[1])
                            {
                                case 'K':
                                {
                                    // TK and TI both label the field, TJ adds a tooltip, TM and TO
                                    // add boxes with different style names, and TN labels the toc
                                    // entry.
                                    setText=StringParser.CleanString(t.Substring(2));
                                    layout.AddLabel(setText);// label
                                    break;
                                }

                                case 'I':
                                {
                                    setText=StringParser.CleanString(t.Substring(2));
                                    layout.AddLabel(setText);// label
                                   break;
                                }

                                case 'E':
                                {
                                        // Renames the last enum option, so an "E" part must come
                                        // before it.
                                        var tempvalue=layout.FieldInput.Options.Last().Value;
                                        layout.FieldInput.Options.Remove(layout.FieldInput.Options.Last());
                                        layout.FieldInput.Options.Add(new EnumOption(tempvalue,StringParser.CleanString(t.Substring(2))));
                                    break;
                                }

                                case 'J':
                                {
                                    layout.AddTooltip(StringParser.CleanString(t.Substring(2)));
                                    break;
                                }

                                case 'M':
                                {
                                    layout.AddBox(StringParser.CleanString(t.Substring(2)),"BoxFED");
                                    break;
                                }

                                case 'O':
                                {
                                    layout.AddBox(StringParser.CleanString(t.Substring(2)),"BoxQC");
                                    break;
                                }

                                case 'N':
                                {
                                    toc.SetLabel(StringParser.CleanString(t.Substring(2)));
                                    break;
                                }
                                default:
                                    throw new Exception("Unhandled WIGL");
                            }

                            break;
                        }


                    case 'E':
                        {
                            int inval=Int32.Parse(t.Substring(1));
                            // Values above 65535 are divided by ten once to fit UInt16, e.g.
                            // 123450 gives 12345. Values above 655359 still overflow and Convert
                            // throws.
                            if(inval>UInt16.MaxValue){//this is a bad fix, but oh well.
                                inval/=10;
                            }

                            // The option gets no text here, and a later "TE" part can give it one.
                            layout.FieldInput.Options.Add(new EnumOption(Convert.ToUInt16(inval),null));

                            break;
                        }


                    case 'F':
                        {
                            // Each known letter adds one to founds. U, r, O and Y are accepted but
                            // change nothing. M makes the input required and x disables it, while
                            // P and Z set the toc type, so if both appear the one checked later,
                            // Z, wins.
                            int founds=0;
                            if(t.Contains("A"))
                            {
                                hasDataRequired=true;
                                founds++;
                            }

                            if(t.Contains("B"))
                            {
                                answerNext=true;
                                founds++;
                            }

                            if(t.Contains("L"))
                            {
                                layout.AddClass(LayoutStyle.LongWide);
                                founds++;
                            }

                            if(t.Contains("M"))
                            {
                                layout.FieldInput.Required=true;
                                founds++;
                            }

                            if(t.Contains("R"))
                            {
                                layout.AddClass(LayoutStyle.Row);
                                founds++;
                            }

                            if(t.Contains("W"))
                            {
                                layout.AddClass(LayoutStyle.Wide);
                                founds++;
                            }

                            if(t.Contains("U"))
                            {
                                founds++;
                            }

                            if(t.Contains("r"))
                            {
                                founds++;
                            }

                            if(t.Contains("t"))
                            {
                                layout.FieldHelp.Style="HelpTip";
                                founds++;
                            }

                            if(t.Contains("x"))
                            {
                                layout.FieldInput.IsEnabled=false;
                                founds++;
                            }

                            if(t.Contains("P"))
                            {
                                toc.SetType(TocType.Gate);
                                founds++;
                            }

                            if(t.Contains("Z"))
                            {
                                toc.SetType(TocType.Question);
                                founds++;
                            }

                            if(t.Contains("O"))
                            {
                                founds++;
                            }

                            if(t.Contains("Y"))
                            {
                                founds++;
                            }

                            // Every letter after the F must be known. "FAM" has length 3 and 2
                            // found, which passes; "FAQ" has 1 found, which is not above 1, so it
                            // throws. A letter repeated counts only once.
                            if(founds<=(t.Trim().Length-2))
                            {
                                throw new Exception("Unhandled WIGL");
                            }

                            
                            break;
                        }

                    case 'X':
                        {
                            // The character after X selects the input type through
                            // EnumFormatter.InputEnum. Any characters after it are ignored.
                            InputType type=EnumFormatter.InputEnum(t[1]);
                            layout.FieldInput.SetInputType(type);
                            break;
                        }


                    case 'W':
                        {
                            // The first number sets Max only for IntegerEnum inputs. For example,
                            // "W3,70" sets Max to 3 on such an input and a width of 560, which is
                            // above 480 and switches the input to a small horizontal list.
                            var inarr=t.Substring(1).Split(',');
                            if(layout.FieldInput.ValueType==ValType.IntegerEnum){
                                layout.FieldInput.Max=Int32.Parse(inarr[0]);
                            }
                                        
                            if(inarr.Length>1){
                                // Width is in characters times 8; above 480, i.e. more than 60
                                // characters, the input becomes a small horizontal list.
                                layout.FieldInput.Width=Int32.Parse(inarr[1])*8;
                                if(layout.FieldInput.Width>480){
                                    layout.FieldInput.SetInputType(InputType.Paragraph_List_Small_Horizontal);
                                }
                            }
                            break;
                        }

                    case 'D':
                        {
                            // Unwrapped fields get no default value from a D part.
                            if(!layout.Unwrapped){
                                layout.FieldInput.Value=t.Substring(1);
                            }
                            break;
                        }

                    case 'R':
                        {

                            // By default the range is non-negative. "-" allows only non-positive
                            // values, and "+-" or "-+" allows both signs.
                            double min=0;
                            double max=9.9999999999E+08;

                            switch(t.Substring(1)){
                                case "-":
                                {
                                    min=-9.9999999999E+08;
                                    max=0;
                                    break;
                                }
                                case "+-":
                                case "-+":
                                    {
                                        min=-9.9999999999E+08;
                                        max=9.9999999999E+08;
                                        break;
                                    }
                                default:  
                                    {
                                        var inarr=t.Substring(1).Split(',');
                                        // Parsed as en-US regardless of machine culture. The part
                                        // needs two comma-separated numbers.
                                        min=Double.Parse(inarr[0],System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                                        max=Double.Parse(inarr[1],System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                                        break;
                                    }
                                }

                                // How the range is stored depends on the input's ValueType. Any
                                // other value type gets no Min or Max from an R part.
                                switch(layout.FieldInput.ValueType){
                                    case ValType.Integer:
                                    {
                                        // Clamped to the Int32 range before casting, so large
                                        // limits do not overflow.
                                        if(min > Int32.MaxValue){
                                            min=Int32.MaxValue;
                                        }
                                        else if (min<Int32.MinValue){
                                            min=Int32.MinValue;
                                        }
                                        else{
                                            // Convert.ToInt32 rounds half to even, so 2.5 gives 2
                                            // and 3.5 gives 4.
                                            min=Convert.ToInt32(min);
                                        }
                                        layout.FieldInput.Min=(int)min;

                                        if(max > Int32.MaxValue){
                                            max=Int32.MaxValue;
                                        }
                                        else if (max<Int32.MinValue){
                                            max=Int32.MinValue;
                                        }
                                        else{
                                            max=Convert.ToInt32(max);
                                        }
                                        layout.FieldInput.Max=(int)max;
                                        break;
                                    }
                                        
						            case ValType.Phrase:
						              {
							                layout.FieldInput.Min=min;
							                layout.FieldInput.Max=max;
							            break;
						              }

                                    case ValType.Decimal:
                                    {
						                layout.FieldInput.Min=Convert.ToDecimal(min);
						                layout.FieldInput.Max=Convert.ToDecimal(max);
                                        break;
                                    }
                                        
                                }
                            break;
                            
                            
                        }

                    // The value is checked after split is set, so an invalid J value throws before
                    // split can be used.
                    case 'J':
                        {
                            // J1 copies the input to index 111 and J2 to 120. Any other value
                            // throws after the assignment.
                            split=(t.Substring(1)=="2" ? (byte)120:(byte)111); //Bill 96 Data
                            if(t.Substring(1)!="1" && t.Substring(1)!="2"){
                                throw new NotImplementedException();
                            }
                            break;
                        }

                    //Occurance
                    case 'Z':
                        {
                            // Inside a nested toc node the count goes to the node. At the root it
                            // goes to the open structure and fieldset.
                            short maxOccurs=Int16.Parse(t.Substring(1));

                            if (!toc.IsRoot)
                            {
                                toc.SetOccurs(maxOccurs);
                            }
                            else if (!structure.IsNull)
                            {
                                structure.Pointer.MaxOccurs = maxOccurs;
                                layout.Fieldset.MaxOccurs = maxOccurs;
                            }
                            break;
                        }

                    // Only "NN" has an effect, and a part that is just "N" makes t[1] throw.
                    case 'N':
                        {
                            if(t[1]=='N'){
                                string part1=t.Substring(2);
                            
                                int positionvalue=0;

                                // The position is the number of '*' characters, e.g. "NN**" gives
                                // 2.
                                for(int i=0;i<part1.Length;i++){
                                    if(part1[i]=='*'){
                                        positionvalue++;
                                    }
                                }

                                toc.SetPosition(positionvalue);
                            }
                            break;
                        }

                    case 'Q':
                        {
                            // Q opens a toc question node named by the rest of the part. Because
                            // the Z branch checks toc.IsRoot, a Z part that follows it counts
                            // toward this node.
                            var tocbuider=new IdentBuilder(IdentifierType.Node);
                            tocbuider.AddPart(PartKey.Name,t.Substring(1),false);
                            toc.OpenNode(tocbuider.Complete(),TocType.Question);
                            break;
                        }

                    //page reference
                    case 'G':
                        {
                            // Sets the page reference on the current toc entry.
                            toc.SetPage(t.Substring(1));
                            break;
                        }

                    case 'P':
                        {
                            // Unlike Q, a P node gets instance 0 and also passes its name as the
                            // last argument.
                            var tocbuider=new IdentBuilder(IdentifierType.Node);
                            tocbuider.AddPart(PartKey.Name,t.Substring(1),false);
                            tocbuider.AddInstance(0);
                            toc.OpenNode(tocbuider.Complete(),TocType.Layout,t.Substring(1));
                            break;
                        }

                    // These parts are accepted with no action.
                    case '/':
                    case 'I':
                    case 'M':
                        break;

                    default:
                        throw new Exception("Unhandled WIGL: " + t);
                }
            }

            if(split!=null){
                // This runs after the loop, so the input passed in already carries every sub-code
                // setting.
                layout.CopyInput((byte)split,layout.FieldInput);
            }

            #region special cases
            // These keywords get fixed masks and widths whatever their markup says.
            if(IDT.MatchesCondition(kwid,12572)){
                layout.FieldInput.SetInputType(InputType.Paragraph);
                layout.FieldInput.Mask="#5";
                layout.FieldInput.Max=5;
                layout.FieldInput.Width = 96;
            }

            if(IDT.MatchesCondition(kwid,12571)){
                layout.FieldInput.SetInputType(InputType.Paragraph);
                layout.FieldInput.Mask="#3";
                layout.FieldInput.Max=3;
                layout.FieldInput.Width = 96;
            }

            if(IDT.MatchesCondition(kwid,12573)){
                layout.FieldInput.SetInputType(InputType.Paragraph);
                layout.FieldInput.Mask="#12";
                layout.FieldInput.Max=12;
                layout.FieldInput.Width = 96;
            }

            if(IDT.MatchesCondition(kwid,15881)){
                // These three keywords become ten-digit bucket inputs, with a matching regex and
                // Min and Max of 10.
                layout.FieldInput.SetInputType(InputType.Buckets);
                layout.FieldInput.Mask="#10";
                layout.FieldInput.Regex="^\\d{10}$";
                layout.FieldInput.Min=10;
                layout.FieldInput.Max=10;
                layout.FieldInput.Width = 80;
            }
            if(IDT.MatchesCondition(kwid,15411)){
                layout.FieldInput.SetInputType(InputType.Buckets);
                layout.FieldInput.Mask="#10";
                layout.FieldInput.Regex="^\\d{10}$";
                layout.FieldInput.Min=10;
                layout.FieldInput.Max=10;
                layout.FieldInput.Width = 80;
            }

            if(IDT.MatchesCondition(kwid,14734)){
                layout.FieldInput.SetInputType(InputType.Buckets);
                layout.FieldInput.Mask="#10";
                layout.FieldInput.Regex="^\\d{10}$";
                layout.FieldInput.Min=10;
                layout.FieldInput.Max=10;
                layout.FieldInput.Width = 80;
            }


            if(IDT.MatchesCondition(kwid,10003)){ //TAX-DATA 99X1, SIN
                // The first input of keyword 10003 is moved to ID 2. This needs an input with ID
                // 1.
                var inputmatch=layout.Fieldset.Inputs.FirstOrDefault(q=>q.ID==1) as BuildInput;
                inputmatch.ID=2;
            }

            if(isQuestion){
                // A question whose input is of type SSN_XXXXXXXX gets its help tag as the
                // description.
                if(layout.FieldInput.Type==InputType.SSN_XXXXXXXX){
                    layout.FieldInput.Description=qtag;
                }
            }
            
            #endregion

            if(layout.FieldPair>0){
                // In a pair, values are stored only once the fieldset holds more than one
                // BuildInput. The first keyword of a pair stores none, and the whole fieldset's
                // inputs go to the structure opened by a later keyword.
                if(layout.Fieldset.Inputs.Where(q=>q is BuildInput).Count()>1){
                    BuildInput input1=layout.Fieldset.Inputs.FirstOrDefault(q=>    q.ID==1) as BuildInput;
                    BuildInput input2=layout.Fieldset.Inputs.FirstOrDefault(q=>    q.ID==2) as BuildInput;

                    // In a pair, an enum input is moved to slot 2 and the other input to slot 1.
                    if(input1!=null && input1.ValueType==ValType.IntegerEnum){
                        input1.ID=2;
                        input2.ID=1;
                    }

                    foreach (BuildInput bi in layout.Fieldset.Inputs.Where(q=>q is BuildInput)){
                        if(bi.ID!=null){
                            // Inputs with IDs above 100 are never required.
                            if(bi.ID>100){
                                bi.Required=false;
                            }
                        }
                        // Complete runs before the input is added to the structure, after Required
                        // has been adjusted.
                        bi.Complete();
                        if(!structure.IsNull){
                            structure.AddValue(bi);
                        }
                    }
                }
            }
            else{
               foreach (BuildInput bi in layout.Fieldset.Inputs.Where(q=>q is BuildInput)){
                    // Outside pairs, inputs with no value type are not stored in the structure.
                    if(bi.ValueType!=ValType.None){
                        if(bi.ID!=null){
                            if(bi.ID>100){
                                bi.Required=false;
                            }
                        }
                         // Every input with a value type is completed, whether or not a structure
                         // is open.
                         bi.Complete();
                         if(!structure.IsNull){
                             structure.AddValue(bi);
                         }
                    }
                }
            }
           

            // Unwrapped fields add an Instance input: ID 1 for keyword 10003, otherwise 2.
            if(!structure.IsNull && layout.Unwrapped){
                var tinput=new BuildInput();
                tinput.ID=IDT.MatchesCondition(kwid,10003)? (byte)1:(byte)2;
                tinput.SetInputType(InputType.Instance);
                structure.AddValue(tinput);
            }

            // The first keyword on the page with an F "A" or "B" flag sets the Append path; later
            // ones do not replace it.
            if(!structure.IsNull && build.Append==null){
                if(hasDataRequired){
                    // The path is taken while this keyword's structure is still open, so it points
                    // at the keyword itself.
                    build.Append=structure.CurrentPath;
                }
                if(answerNext){
                    build.Append=structure.CurrentPath;
                }
            }
            
            // Closes the toc nodes that Q and P parts opened, so none of them stay open after this
            // keyword.
            toc.CloseAllNodes();
            // Questions opened no structure, so only keywords close one.
            if(!structure.IsNull && !isQuestion){
                structure.CloseStructure();
            }
        }
    }
}
