/*
 * Builds the text of an XML import request from grid rows and form data. Top opens the request,
 * client and keyword elements, and the Add_S methods each append a run of KW elements. Bottom
 * closes the three elements Top left open, so a complete request is Top, then any number of Add_S
 * outputs, then Bottom. Every KW element is assembled from the three shared fragments placed
 * around an id and a value. The Add_S04 overload taking a Client returns nothing; it pushes its
 * lines, and then Bottom, into each family member.
 */
using FennoLix.Clients;
using FennoLix.Tableaux.T4;
using FennoLix.Tableaux.T2;
using FennoLix.Utiles;
using System;
using System.Globalization;
using System.Text;
using System.Windows.Forms;


namespace FennoLix.Tableaux
{
    public class Requetes
    {
        public string info = string.Empty;

        public string kw_start;
        public string kw_middl;
        public string kw_endin;

        /// <summary>
        /// The three fragments wrap one keyword: kw_start + "11021" + kw_middl + "ABC" + kw_endin
        /// gives a KW element with id 11021 and text ABC, followed by a newline. Extra attributes
        /// are spliced into the id text, so "17007\" insert=\"true" produces id 17007 plus an
        /// insert attribute set to true.
        /// </summary>
        public Requetes()
        {
            kw_start = "<KW id=\"";
            kw_middl = "\">";
            kw_endin = "</KW>\n";
        }

        /// <summary>
        /// Writes the XML declaration and the root element, then a fixed version and
        /// authentication, the product name with module appended, and the tax year. It then opens
        /// the client element with id, file and type attributes and the keyword list.
        /// </summary>
        public string Top(string clientid, string file, string type, string taxyear, string module)
        {
	        string response = string.Empty;
	        response += "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n";
	        response += "<DTMAX_IMPORT_REQUEST>\n";
	        response += "<VERSION> 0.01 </VERSION>\n";
	        response += "<AUTHENTICATION>FUTURE</AUTHENTICATION>\n";
	        response += "<PRODUCT>DTMAX"+ module  +"</PRODUCT>\n";
	        response += "<YEAR>" + taxyear + "</YEAR>\n";
	        response += "<CLIENT id=\"" + clientid + "\" file = \"" + file + "\" type=\"" + type + "\">\n";
	        response += "<KEYWORDS type=\"kwattrib\">\n";
	        return response;
        }
        /// <summary>
        /// Closes exactly the keyword, client and root elements that Top leaves open, so the two
        /// calls must be paired.
        /// </summary>
        public string Bottom()
        {
	        string response = string.Empty;
	        response += "</KEYWORDS>\n";
	        response += "</CLIENT>\n";
	        response += "</DTMAX_IMPORT_REQUEST>";
	        return response;
        }

        /// <summary>
        /// Emits one sub-form entry from a grid row: the 17007 marker with value 3 and the fixed
        /// 12690 value 31-12, then one keyword per non-null cell. Money cells pass through
        /// DoubleFromCell and StringFromDouble, so they use that helper's numeric format.
        /// Description and shares are copied as raw text.
        /// </summary>
        public string Add_S01(DataGridViewRow row)
        {
	        string response = string.Empty;
	        response += kw_start + "17007\" insert=\"true" + kw_middl + "3" + kw_endin;
	        response += kw_start + "12690\" " + kw_middl + "31-12" + kw_endin;

	        if (row.Cells["description"].Value != null) // Nom de la corporation
	        {
		        response += kw_start + "11021\" " + kw_middl + row.Cells["description"].Value.ToString() + kw_endin;
	        }
	        if (row.Cells["shares"].Value != null) // Nbr d'actions vendues
	        {
		        response += kw_start + "14008\" " + kw_middl + row.Cells["shares"].Value.ToString() + kw_endin;
	        }
	        if (row.Cells["proc_ca"].Value != null) // PBA ACTION
	        {
                string pba_action = Getting.StringFromDouble(Getting.DoubleFromCell(row.Cells["proc_ca"]));
		        response += kw_start + "13789\" " + kw_middl + pba_action + kw_endin;
	        }
	        if (row.Cells["sell_ca"].Value != null) // PBA Total
	        {
                string total_pba = Getting.StringFromDouble(Getting.DoubleFromCell(row.Cells["sell_ca"]));
		        response += kw_start + "13786\" " + kw_middl + total_pba + kw_endin;
	        }
	        if (row.Cells["exp_ca"].Value != null) // Frais
	        {
                string frais = Getting.StringFromDouble(Getting.DoubleFromCell(row.Cells["exp_ca"]));
		        response += kw_start + "13787\" " + kw_middl + frais + kw_endin;
	        }
	        return response;
        }

        /// <summary>
        /// Writes the same keyword set as Add_S01, read from a Ventes object. The share count is
        /// always written, the name only when non-empty, and each amount only when nonzero, so a
        /// zero proceed, acb or expense leaves its keyword out.
        /// </summary>
        public string Add_S02(Ventes vente, string sharename)
        {
            var sb = new StringBuilder();
            sb.Append(kw_start + "17007\" insert=\"true" + kw_middl + "3" + kw_endin);

            sb.Append(kw_start + "12690\" " + kw_middl + "31-12" + kw_endin);

            sb.Append(kw_start + "14008\" " + kw_middl + vente.shares.ToString() + kw_endin);
            if (sharename != string.Empty)
            {
                sb.Append(kw_start + "11021\" " + kw_middl + sharename + kw_endin);
            }
            if (vente.proceed != 0)
            {
                var value = Getting.StringFromDouble(vente.proceed);
                sb.Append(kw_start + "13789\" " + kw_middl + value + kw_endin);
            }
            if (vente.acb != 0)
            {
                var value = Getting.StringFromDouble(vente.acb);
                sb.Append(kw_start + "13786\" " + kw_middl + value + kw_endin);
            }
            if (vente.expense != 0)
            {
                var value = Getting.StringFromDouble(vente.expense);
                sb.Append(kw_start + "13787\" " + kw_middl + value + kw_endin);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds one sub-form entry with marker value 5 and type 13 from a grid row, skipping any
        /// null cell.
        /// </summary>
        public string Add_S03(DataGridViewRow row)
        {
	        string response = string.Empty;
	        response += kw_start + "17007\" insert=\"true" + kw_middl + "5" + kw_endin;
	        response += kw_start + "12690" + kw_middl + "31-12" + kw_endin;
	        response += kw_start + "12409" + kw_middl + "13" + kw_endin;

	        if (row.Cells["description"].Value != null) // Nom de la corporation
	        {
		        response += kw_start + "11021" + kw_middl + row.Cells["description"].Value.ToString() + kw_endin;
	        }

	        if (row.Cells["facevalue"].Value != null) // principale
	        {
                string montant = Getting.StringFromDouble(Getting.DoubleFromCell(row.Cells["facevalue"]));
		        response += kw_start + "13788" + kw_middl + montant + kw_endin;
	        }
	        if (row.Cells["acb"].Value != null) // p.a.b
	        {
                string pab = Getting.StringFromDouble(Getting.DoubleFromCell(row.Cells["acb"]));
                response += kw_start + "13786" + kw_middl + pab + kw_endin;
	        }
	        if (row.Cells["proceed"].Value != null) // p.a.v
	        {
                string pav = Getting.StringFromDouble(Getting.DoubleFromCell(row.Cells["proceed"]));
                response += kw_start + "13789" + kw_middl + pav + kw_endin;
	        }
	        if (row.Cells["gains"].Value != null) // gains
	        {
                string gains = Getting.StringFromDouble(Getting.DoubleFromCell(row.Cells["gains"]));
                response += kw_start + "13785" + kw_middl + gains + kw_endin;
	        }
	        if (row.Cells["dayshold"].Value != null) // jours de détention
	        {
		        response += kw_start + "16047" + kw_middl + row.Cells["dayshold"].Value.ToString() + kw_endin;
	        }

            // Additionnel
	        string notes = string.Empty;
	        // The description doubles as the note text of the interest line.
	        if (row.Cells["description"].Value != null)
	        {
		        notes = row.Cells["description"].Value.ToString();
	        }
	        if (row.Cells["interest"].Value != null)
	        {
                string value = Getting.StringFromDouble(Getting.DoubleFromCell(row.Cells["interest"]));
		        // The interest pair is added only when the formatted amount is neither empty nor
		        // "0.00". Its value is the amount, a space and the note, e.g. "12.50 Savings".
		        if (value != string.Empty && value != "0.00")
		        {
			        response += kw_start + "12515\" insert=\"true" + kw_middl + "2" + kw_endin;
			        response += kw_start + "12517" + kw_middl + value + " " + notes + kw_endin;
		        }
	        }
	        return response;
        }

        /// <summary>
        /// Lists medical expense lines from the grid for one person. With isMulti false, every
        /// qualifying row belongs to that person. In multi mode a row belongs when its client cell
        /// equals first, or when relation is 1 and the client cell is blank.
        /// </summary>
        public string Add_S04(DataGridView data, Medical medical, bool isMulti, int relation, int jur, string first)
        {
	        string response = string.Empty;

	        if (medical.date_au != string.Empty)
	        {
		        // The end date is written in single mode, or in multi mode only when relation is
		        // 1, 2 or 15.
		        if (!isMulti || relation == 1 || relation == 2 || relation == 15)
		        {
			        response += kw_start + "11002" + kw_middl + medical.date_au + kw_endin;
		        }
	        }

	        for (int i = 0; i < data.Rows.Count; i++)
	        {
		        DataGridViewRow row = data.Rows[i];

		        string date = Validations.IsCellEmpty(row.Cells["date"]) ? string.Empty : Getting.Get_Date(row.Cells["date"]).ToString("dd-MM-yyyy");
		        string client = Getting.StringFromCell(row.Cells["client"]);
                double fed = Getting.DoubleFromCell(row.Cells["fed_amount"]);
                double que = Getting.DoubleFromCell(row.Cells["que_amount"]);
		        string text = Getting.StringFromCell(row.Cells["retailer"]) + " " + Getting.StringFromCell(row.Cells["description"]);

                var fed_value = Getting.StringFromDouble(fed); 
                var que_value = Getting.StringFromDouble(que);

		        // Rows marked x in the export column, in either case, and rows without a date are
		        // skipped before any range check.
		        if (Getting.StringFromCell(row.Cells["export"]).ToLower() == "x") continue;
		        if (date == string.Empty) continue;

                var row_date = Getting.Get_Date(row.Cells["date"]);
                // Both bounds are inclusive, and a row whose two amounts are zero adds nothing.
                if (row_date >= medical.du && row_date <= medical.au)
		        {
                    if (fed != 0 || que != 0)
			        {
				        bool family = false;
				        if (isMulti)
				        {
					        if (client == first)
					        {
						        family = true;
					        }
					        else if (relation == 1 && client == string.Empty)
					        {
						        family = true;
					        }
				        }
				        else
				        {
					        family = true;
				        }

				        if (family)
				        {
					        response += kw_start + "15053\"" + kw_middl + fed_value + " " + date + " " + text + kw_endin;
					        // A second keyword carries the que amount only when jur is positive
					        // and that amount differs from the federal one. string.Format puts jur
					        // into the id, so jur 2 gives 15053..J2.
					        if (jur > 0 && fed != que)
					        {
						        response += string.Format(kw_start + "15053..J{0}\" " + kw_middl + que_value + kw_endin, jur.ToString());
					        }
				        }
			        }
		        }
	        }
	        return response;
        }

        /// <summary>
        /// Emits one sub-form per row except the last, which is read as the interest row. The grid
        /// must hold at least one row, or the index becomes -1 and the lookup throws.
        /// </summary>
        public string Add_S03(DataGridView grid)
        {
	        string response = string.Empty;

	        // AUTRES REVENUS
	        for (int i = 0; i < grid.Rows.Count - 1; i++)
	        {
		        DataGridViewRow row = grid.Rows[i];
		        response += kw_start + "17007\" insert=\"true" + kw_middl + "5" + kw_endin; // sous-formulaire 

		        if (row.Cells["date"].Value != null)
		        {
			        // The first five characters of the date text become the date with slashes
			        // turned to dashes, so text starting dd/MM gives dd-MM; text shorter than five
			        // characters throws. Without a date, the fixed 31-12 is used.
			        response += kw_start + "12690" + kw_middl + row.Cells["date"].Value.ToString().Substring(0, 5).Replace("/", "-") + kw_endin;
		        }
		        else
		        {
			        response += kw_start + "12690" + kw_middl + "31-12" + kw_endin;
		        }

		        string type = string.Empty;
		        if (row.Cells["type"].Value != null)
		        {
			        type = row.Cells["type"].Value.ToString();
		        }
		        // The type text picks the 12409 value by prefix: Str or Obl gives 16, Tre or Bon
		        // gives 17, and anything else, including a blank type, gives 13. The match is
		        // case-sensitive.
		        if (type.StartsWith("Str") || type.StartsWith("Obl"))
		        {
			        response += kw_start + "12409" + kw_middl + "16" + kw_endin;
		        }
		        else if (type.StartsWith("Tre") || type.StartsWith("Bon"))
		        {
			        response += kw_start + "12409" + kw_middl + "17" + kw_endin;
		        }
		        else
		        {
			        response += kw_start + "12409" + kw_middl + "13" + kw_endin;
		        }

		        if (row.Cells["description"].Value != null) // Nom de la corporation
		        {
			        response += kw_start + "11021" + kw_middl + row.Cells["description"].Value.ToString() + kw_endin;
		        }

		        if (row.Cells["facevalue"].Value != null) // Valeur nominale
		        {
			        // The N2 format's group commas are removed, e.g. 1234.5 gives "1,234.50" and
			        // then "1234.50"; the invariant culture keeps the point as the decimal
			        // separator.
			        string nominal = Getting.DoubleFromCell(row.Cells["facevalue"]).ToString("N2", CultureInfo.InvariantCulture).Replace(",", "");
			        response += kw_start + "13788" + kw_middl + nominal + kw_endin;
		        }
		        if (row.Cells["acb"].Value != null) // p.a.b
		        {
			        string pab = Getting.DoubleFromCell(row.Cells["acb"]).ToString("N2", CultureInfo.InvariantCulture).Replace(",", "");
			        response += kw_start + "13786" + kw_middl + pab + kw_endin;
		        }
		        if (row.Cells["proceed"].Value != null) // p.a.v
		        {
			        string pav = Getting.DoubleFromCell(row.Cells["proceed"]).ToString("N2", CultureInfo.InvariantCulture).Replace(",", "");
			        response += kw_start + "13789" + kw_middl + pav + kw_endin;
		        }
		        if (row.Cells["gains"].Value != null) // gains
		        {
			        string gains = Getting.DoubleFromCell(row.Cells["gains"]).ToString("N2", CultureInfo.InvariantCulture).Replace(",", "");
			        response += kw_start + "13785" + kw_middl + gains + kw_endin;
		        }
		        if (row.Cells["dayshold"].Value != null) // jours de détention
		        {
			        response += kw_start + "16047" + kw_middl + row.Cells["dayshold"].Value.ToString() + kw_endin;
		        }
	        }

	        // INTERÊTS
	        DataGridViewRow row_interest = grid.Rows[grid.Rows.Count - 1];

	        string notes = string.Empty;
	        if (row_interest.Cells["description"].Value != null) // Description
	        {
		        notes = row_interest.Cells["description"].Value.ToString();
	        }
	        string interest = string.Empty;
	        if (row_interest.Cells["interest"].Value != null) // intérêts
	        {
		        interest = Getting.DoubleFromCell(row_interest.Cells["interest"]).ToString("N2", CultureInfo.InvariantCulture).Replace(",", "");
	        }

	        // Unlike the single-row Add_S03, this always writes the interest pair. When interest
	        // and notes are both empty, its value is a lone space.
	        response += kw_start + "12515\" insert=\"true" + kw_middl + "2" + kw_endin;
	        response += kw_start + "12517" + kw_middl + interest + " " + notes + kw_endin;

            return response;
        }

        /// <summary>
        /// Writes the end date once when both dates match. Otherwise it writes the federal date,
        /// plus a copy with id 11002..J{jur} when jur is positive.
        /// </summary>
        public string Add_S04(DataGridView data, int jur, string date_fed, string date_pro)
        {
	        string response = string.Empty;

	        if (date_fed == date_pro)
	        {
		        response += kw_start + "11002" + kw_middl + date_pro + kw_endin;
	        }
	        else
	        {
		        response += string.Format(kw_start + "11002" + kw_middl + date_fed + kw_endin);
		        if (jur > 0)
		        {
			        response += string.Format(kw_start + "11002..J{0}" + kw_middl + date_pro + kw_endin, jur.ToString());
		        }
	        }

	        // Every row is emitted here, with no date range, amount or export filter.
	        for (int i = 0; i < data.Rows.Count; i++)
	        {
		        DataGridViewRow row = data.Rows[i];
		        string date = Validations.IsCellEmpty(row.Cells["date"]) ? string.Empty : Getting.Get_Date(row.Cells["date"]).ToString("dd-MM-yyyy");

		        double fed = Getting.DoubleFromCell(row.Cells["fed_amount"]);
		        double que = Getting.DoubleFromCell(row.Cells["que_amount"]);

		        string fed_value = fed.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "");
		        string que_value = que.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "");
		        string text = (Getting.StringFromCell(row.Cells["retailer"]) + " " + Getting.StringFromCell(row.Cells["description"])).Trim();

		        // Undated rows omit the insert flag, and when both amounts match the line leaves
		        // out the empty date. Dated rows carry insert="true". Whenever the amounts differ
		        // and jur is positive, the que amount follows in its own jurisdiction keyword.
		        if (date == string.Empty)
		        {
			        if (fed == que)/*similaires*/
			        {
				        response += kw_start + "15053\"" + kw_middl + fed_value + " " + text + kw_endin;
			        }
			        else /*divergence*/
			        {
				        response += kw_start + "15053\"" + kw_middl + fed_value + " " + date + " " + text + kw_endin;
				        if (jur > 0 && fed != que)
				        {
					        response += string.Format(kw_start + "15053..J{0}\" " + kw_middl + que_value + kw_endin, jur.ToString());
				        }
			        }
		        }
		        else
		        {
			        if (fed == que)/*similaires*/
			        {
				        response += kw_start + "15053\" insert=\"true" + kw_middl + fed_value + " " + date + " " + text + kw_endin;
			        }
			        else /*divergence*/
			        {
				        response += kw_start + "15053\" insert=\"true" + kw_middl + fed_value + " " + date + " " + text + kw_endin;
				        if (jur > 0 && fed != que)
				        {
					        response += string.Format(kw_start + "15053..J{0}\" " + kw_middl + que_value + kw_endin, jur.ToString());
				        }
			        }
		        }
	        }
	        return response;
        }

        /// <summary>
        /// Distributes medical expense lines among the client's family members instead of returning
        /// text. Each member first receives the end date. Each qualifying row is then appended to
        /// the matching member, and finally every member receives Bottom.
        /// </summary>
        public void Add_S04(DataGridView data, Client client, Medical medical, int jur)
        {
            // Ajouté la date de fin des revenus
            foreach (var item in client.famille)
            {
                item.Requete_Mid(kw_start + "11002" + kw_middl + medical.date_au + kw_endin);
            }


            for (var i = 0; i < data.Rows.Count; i++)
            {
                // Any exception in a row, such as an export cell that is not a checkbox cell or
                // whose value is not a bool, drops only that row.
                try
                {
                    DataGridViewRow row = data.Rows[i];
                    string date = Validations.IsCellEmpty(row.Cells["date"]) ? string.Empty : Getting.Get_Date(row.Cells["date"]).ToString("dd-MM-yyyy");
                    string name = Getting.StringFromCell(row.Cells["client"]);

                    double fed = Getting.DoubleFromCell(row.Cells["fed_amount"]);
                    double que = Getting.DoubleFromCell(row.Cells["que_amount"]);

                    string text = (Getting.StringFromCell(row.Cells["retailer"]) + " " + Getting.StringFromCell(row.Cells["description"])).Trim();

                    bool export = false;
                    // A checked export box excludes the row; an unset box counts as unchecked.
                    DataGridViewCheckBoxCell cell = (DataGridViewCheckBoxCell)row.Cells["export"];
                    if (cell.Value != null)
                    {
                        export = (bool) cell.Value;
                    }
                    bool canExport = false;
                    bool isFamily  = false;
                    bool isValidDate = false;

                    //1 . Si les montants scrapé sont supérieurs à 0
                    if (fed > 0 || que > 0)
                    {
                        // Only a positive amount qualifies here, so a row whose amounts are both
                        // zero or negative is dropped.
                        canExport = true;
                    }
                    // 2. Si la personne est de la famille
                    int index = client.famille.FindIndex(x => x.first == name);
                    if (client.famille.Count == 1)
                    {
                        isFamily = true; // si le client n'a pas de conjoint
                    }
                    else if (index > -1)
                    {
                        isFamily = true; // si le nom est trouvé dans la famille
                    }
                    // 3.Si la date est conforme a la période d'imposition

                    if (date != string.Empty)
                    {
                        // The date must fall within medical.du..medical.au inclusive.
                        if (Getting.Get_Date(date) >= medical.du && Getting.Get_Date(date) <= medical.au)
                        {
                            isValidDate = true;
                        }
                    }

                    // generate string
                    if (!export && canExport && isValidDate && isFamily)
                    {
                        string value = string.Empty;
                        value += kw_start + "15053\"" + kw_middl + fed.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "") + " " + date + " " + text + kw_endin;
                        // The jurisdiction keyword is added whenever the amounts differ, with no
                        // jur > 0 check, so jur 0 gives the id 15053..J0.
                        if (fed != que)
                        {
                            value += string.Format(kw_start + "15053..J{0}\" " + kw_middl + que.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "") + kw_endin, jur.ToString());
                        }

                        // The row goes to the sole member, or else to the member matched earlier.
                        if (client.famille.Count == 1)
                        {
                            client.famille[0].Requete_Mid(value);
                        }
                        else if (index > -1)
                        {
                            client.famille[index].Requete_Mid(value);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Ajouté le bottom
            foreach (var item in client.famille)
            {
                item.Requete_Bottom(Bottom());
            }
        }
    }
}
