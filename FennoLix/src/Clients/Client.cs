/*
 * Holds one family member chosen from family XML, along with snapshots of the form's grids.
 * New_Client and Update_Client first rebuild the famille list through GetFamilyMember, one Famille
 * per CLIENT element. They then copy the identity fields of the member whose id matches;
 * New_Client also clears the saved file path and tells the form its tables changed. Set_DataSet
 * reads the MainForm grids in a fixed order (S01, each S02, S03, S04) into DataSets, and the S04
 * step also records the dependants and the two combo selections. Famille extracts its fields from
 * one CLIENT fragment and builds up request text in requete.
 */
using FennoLix.Forms;
using FennoLix.Tableaux.T1;
using FennoLix.Tableaux.T2;
using FennoLix.Tableaux.T3;
using FennoLix.Tableaux.T4;
using FennoLix.Utiles;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace FennoLix.Clients
{
    [Serializable]
    public class Client
    {
        public int sheetnumber;
        public int sheetindex;
        /// <summary>
        /// Set from the S04 combo boxes in Save_Table_04; a ComboBox reports -1 when nothing is
        /// selected.
        /// </summary>
        public int index_province;
        public int index_date;
        public DateTime date;

        public string file = string.Empty;
        public string fullpath = string.Empty;
        public string filename = string.Empty;

        public string first = string.Empty;
        public string last = string.Empty;
        public string id = string.Empty;
        public string sin = string.Empty;
        public string relation = string.Empty;
        public string status = string.Empty;
        public string birth = string.Empty;

        /// <summary>
        /// One DataSet per grid, in the order Set_DataSet adds them: S01, then one per S02 table,
        /// then S03, then S04.
        /// </summary>
        public List<DataSet> dataset = new List<DataSet>();
        public List<string> dependant = new List<string>();
        /// <summary>
        /// Rebuilt from scratch on every GetFamilyMember call, so it only holds the members of the
        /// last XML parsed.
        /// </summary>
        public List<Famille> famille = new List<Famille>();
        public string med_date = string.Empty;

        public Client() { }

        public void New_Client(MainForm f, string familyinfo, string id)
        {
            GetFamilyMember(familyinfo);
            // An id missing from the XML leaves every field unchanged, though famille has already
            // been replaced by then.
            int index = famille.FindIndex(x => x.id == id);
            if (index > -1)
            {
                Famille mbr = famille[index];
                this.id = mbr.id;

                //DTTOOL TABLEAU 1
                this.first = mbr.first;
                this.last = mbr.last;
                this.sin = mbr.sin;

                //DTTOOL TABLEAU 4
                this.file = familyinfo;
                this.relation = mbr.relation;
                this.status = mbr.status;
                this.birth = mbr.birth;

                // A new client is not tied to a file until Set_File is called, so the path kept
                // from the previous client is dropped here.
                this.fullpath = string.Empty;
                this.filename = string.Empty;
                f.fct.Tables_Changed();
            }
        }

        public void Update_Client(string familyinfo, string id)
        {
            // Same selection as New_Client, but the file path is kept and the form is not
            // notified.
            GetFamilyMember(familyinfo);
            int index = famille.FindIndex(x => x.id == id);
            if (index > -1)
            {
                Famille mbr = famille[index];
                this.id = mbr.id; 

                //DTTOOL TABLEAU 1
                this.first = mbr.first;
                this.last = mbr.last;
                this.sin = mbr.sin;

                //DTTOOL TABLEAU 4
                this.file = familyinfo;
                this.relation = mbr.relation;
                this.status = mbr.status;
                this.birth = mbr.birth;
            }
        }

        public void GetFamilyMember(string xml)
        {
            // Everything before the first <CLIENT is dropped and each closing tag becomes a '|',
            // so '<CLIENT a>x</CLIENT><CLIENT b>y</CLIENT>' becomes '<CLIENT a>x|<CLIENT b>y|'.
            // Cutting at the last '|' removes the trailer, and the split gives two fragments. With
            // no <CLIENT or no </CLIENT>, IndexOf or LastIndexOf returns -1 and Substring or
            // Remove throws ArgumentOutOfRangeException.
            int start = xml.IndexOf("<CLIENT");
            string marked = xml.Substring(start).Replace("</CLIENT>", "|");
            string members = marked.Remove(marked.LastIndexOf('|'));
            famille = new List<Famille>();
            foreach (string s in members.Split('|'))
                famille.Add(new Famille(s));
        }

        public void Set_File(string path)
        {
            fullpath = path;
            // Keeps the text after the last backslash: C:\a\b.xml gives b.xml, and a path with no
            // backslash is kept whole.
            filename = path.Split('\\').Last();
        }

        public void Set_DataSet(MainForm f1)
        {
            // Clearing first keeps the list in step with the current grids instead of appending to
            // an earlier snapshot.
            dataset.Clear();
            dataset.Add(Save_Table_01(f1.s01));

            foreach (S02 s in f1.table_2)
                dataset.Add(Save_Table_02(s, s.lblShare.Text));

            dataset.Add(Save_Table_03(f1.s03));
            dataset.Add(Save_Table_04(f1.s04));
        }

        private DataSet Save_Table_01(S01 s)
        {
            DataSet ds = new DataSet("S01");

            DataTable dt = new DataTable { TableName = "row" };
            // Cells are read by these same names, so every entry in colnames must name a grid
            // column.
            foreach (string name in s.colnames)
                dt.Columns.Add(name);

            for (int i = 0; i < s.data.RowCount; i++)
            {
                DataGridViewRow row = s.data.Rows[i];
                // The placeholder row the grid shows for entering a new row holds no data and is
                // skipped.
                if (!row.IsNewRow)
                {
                    DataRow dr = dt.NewRow();
                    foreach (string name in s.colnames)
                        dr[name] = row.Cells[name].Value;
                    dt.Rows.Add(dr);
                }
            }
            ds.Tables.Add(dt);
            return ds;
        }

        private DataSet Save_Table_02(S02 s, string tablename)
        {
            DataSet ds = new DataSet("S02");

            // Each S02 table is named after its share label, which tells the S02 DataSets apart
            // since they all share the DataSet name S02.
            DataTable dt = new DataTable { TableName = tablename };
            for (int i = 0; i < s.data.Columns.Count; i++)
                dt.Columns.Add(s.data.Columns[i].Name);

            for (int i = 0; i < s.data.RowCount; i++)
            {
                DataGridViewRow row = s.data.Rows[i];
                if (!row.IsNewRow)
                {
                    DataRow dr = dt.NewRow();
                    for (int j = 0; j < s.data.Columns.Count; j++)
                    {
                        string name = s.data.Columns[j].Name;
                        dr[name] = row.Cells[name].Value;
                    }
                    dt.Rows.Add(dr);
                }
            }
            ds.Tables.Add(dt);
            return ds;
        }

        private DataSet Save_Table_03(S03 s)
        {
            DataSet ds = new DataSet("S03");

            DataTable dt = new DataTable { TableName = "row" };
            foreach (string name in s.colnames)
                dt.Columns.Add(name);

            for (int i = 0; i < s.data.RowCount; i++)
            {
                DataGridViewRow row = s.data.Rows[i];
                if (!row.IsNewRow)
                {
                    DataRow dr = dt.NewRow();
                    foreach (string name in s.colnames)
                    {
                        // The final grid row keeps every column except leap, which is saved empty.
                        // When the grid shows a new-row placeholder, that placeholder is the final
                        // index and is skipped, so no data row is blanked.
                        if (i == s.data.RowCount - 1)
                        {
                            if (name != "leap")
                                dr[name] = row.Cells[name].Value;
                            else
                                dr[name] = string.Empty;
                        }
                        else
                            dr[name] = row.Cells[name].Value;
                    }
                    dt.Rows.Add(dr);
                }
            }
            ds.Tables.Add(dt);
            return ds;
        }

        private DataSet Save_Table_04(S04 s)
        {
            // The S04 dependants are kept on the client alongside the grid snapshot.
            dependant = s.dependant;
            DataSet ds = new DataSet("S04");

            DataTable dt = new DataTable { TableName = "row" };
            for (int i = 0; i < s.data.Columns.Count; i++)
                dt.Columns.Add(s.data.Columns[i].Name);

            for (int i = 0; i < s.data.RowCount; i++)
            {
                DataGridViewRow row = s.data.Rows[i];
                if (!row.IsNewRow)
                {
                    DataRow dr = dt.NewRow();
                    for (int j = 0; j < s.data.Columns.Count; j++)
                    {
                        string name = s.data.Columns[j].Name;
                        dr[name] = row.Cells[name].Value;
                    }
                    dt.Rows.Add(dr);
                }
            }
            index_province = s.cboProvince.SelectedIndex;
            index_date = s.cboDate.SelectedIndex;
            // The date selection is kept both as its index and as its displayed text.
            med_date = s.cboDate.Text;

            ds.Tables.Add(dt);
            return ds;
        }
    }

    [Serializable]
    public class Famille
    {
        public bool isAdult;
        public string file = string.Empty;
        public string id = string.Empty;
        public string type = string.Empty;
        public string last = string.Empty;
        public string first = string.Empty;
        public string sin = string.Empty;
        public string birth = string.Empty;
        public string relation = string.Empty;
        public string status = string.Empty;
        public string requete = string.Empty;

        /// <summary>
        /// Attribute values and tag contents are each pulled out of the single CLIENT fragment
        /// handed over by GetFamilyMember.
        /// </summary>
        public Famille(string info)
        {
            file = Getting.StringAfterLookfor(info, "file=\"");
            id = Getting.StringAfterLookfor(info, "id=\"");
            type = Getting.StringAfterLookfor(info, "type=\"");
            last = Getting.StringBetweenTags(info, "<LASTNAME>", "</LASTNAME>");
            first = Getting.StringBetweenTags(info, "<FIRSTNAME>", "</FIRSTNAME>");
            sin = Getting.StringBetweenTags(info, "<SIN>", "</SIN>");
            birth = Getting.StringBetweenTags(info, "<BIRTHDATE>", "</BIRTHDATE>");
            relation = Getting.StringBetweenTags(info, "<RELATION>", "</RELATION>");
            status = Getting.StringBetweenTags(info, "<STATUS>", "</STATUS>");
        }

        /// <summary>
        /// Vérifie si le statut est un adult: enfant et plus de 18 ans.
        /// </summary>
        public void IsRelativeAdult(int taxyear)
        {
            // Relation codes 1, 2 and 15, and an empty birth date, never mark the member as adult;
            // isAdult is only ever set to true here, never cleared.
            if (relation != "1" &&
                relation != "15" &&
                relation != "2" && birth != string.Empty)
            {
                // Age is the tax year minus the number in the birth date's last dash-separated
                // part: with taxyear 2023 and a birth ending in -2004, age is 19 and isAdult
                // becomes true.
                int age = taxyear - Getting.IntFromString(birth.Split('-').Last());
                if (age >= 18) { isAdult = true; }
            }
        }

        /// <summary>
        /// Requete_Top replaces any earlier text while Requete_Mid and Requete_Bottom append, so a
        /// request must start with Requete_Top.
        /// </summary>
        public void Requete_Top(string xml) { requete = xml; }
        public void Requete_Mid(string xml) { requete += xml; }
        public void Requete_Bottom(string xml) { requete += xml; }
    }
}
