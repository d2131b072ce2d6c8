using System.Collections.Generic;
using System.Windows.Forms;

using FennoLix.Forms;
using FennoLix.Utiles;

namespace FennoLix.Tableaux.T2
{
    /// <summary>
    /// Recomputes Table 2 top to bottom, keeping the current share count and total cost, and builds
    /// per-tax-year sales totals.
    /// </summary>
    internal class S02_Calc
    {
        private readonly MainForm f;
        /// <summary>
        /// sub_share and sub_total are the current pool; every row reads the state that all earlier
        /// rows left behind.
        /// </summary>
        private double sub_share;
        private double sub_total;
        private int number;

        /// <summary>
        /// List of all the Taxyears that gives DT Max Option 3. The options are added automatically, from
        /// the earliest Taxyear to the latest one.
        /// </summary>
        public List<Ventes> ventes = new List<Ventes>();
        

        /// <summary>
        /// The form is kept so the tax year and program language can be read from its preferences.
        /// </summary>
        public S02_Calc(MainForm mainform)
        {
            f = mainform;
        }

        /// <summary>
        /// Method In-charge of performing all the calculation from the DataGridView DATA columns (Table 2)
        /// </summary>
        /// <param name="data">DataGridView numero_2</param>
        public void Calcul(DataGridView data)
        {
            // Everything is rebuilt from scratch on each pass, so running it twice gives the same
            // result and no totals are counted twice.
            Reset();

            // Row order matters: a sale uses the average cost left by the rows above it, so
            // sorting rows changes the gains.
            for (int a = 0; a < data.Rows.Count; a++)
            {
                DataGridViewRow row = data.Rows[a];

                // Rows whose type is not listed here, such as Total or Balance, are skipped and do
                // not change the pool or the numbering.
                switch (Getting.ConversionType(row.Cells[2]))
                {
                    case Const.TYPE.OPEN:
                        Open(row);
                        break;
                    case Const.TYPE.BUY:
                        Buy(row);
                        break;
                    case Const.TYPE.SELL:
                        Sell(row);
                        break;
                    case Const.TYPE.SPLIT:
                        Split(row);
                        break;
                    case Const.TYPE.REVERSE:
                        Reverse(row);
                        break;
                    case Const.TYPE.CLOSING:
                        Closing(row);
                        break;
                }
            }
        }

        /// <summary>
        /// Average Cost Calculation
        /// </summary>
        /// <returns></returns>
        private double Average_Cost()
        {
            //Prevent division by zero error
            if (sub_share == 0)
                return 0;

            // For example, 150 shares with a total of 3,000.00 give an average of 20.00.
            return sub_total / sub_share;
        }

        /// <summary>
        /// Clean the row before performing the calculation. Prevent users from entering content manually
        /// in locked cells.
        /// </summary>
        /// <param name="row">Current row</param>
        private void Cleaning(DataGridViewRow row)
        {
            for (int a = 0; a < row.Cells.Count; a++)
            {
                // Read-only cells are blanked so this pass fills them fresh and any value typed
                // into them is discarded.
                if (row.Cells[a].ReadOnly)
                    row.Cells[a].Value = string.Empty;
            }
        }

        #region Row Operation

        /// <summary>
        /// First row encoded that determined the initial value for this Section.
        /// </summary>
        /// <param name="row">Current row</param>
        private void Open(DataGridViewRow row)
        {
            Cleaning(row);

            double shares = Getting.DoubleFromCell(row.Cells["share"]);
            double cost = Getting.DoubleFromCell(row.Cells["cost"]);
            double total = shares * cost;

            sub_share += shares;
            sub_total += total;

            // Unlike Buy, this shows the row's own total and cost, not the running pool values.
            row.Cells["total"].Value = Getting.StringEmptyIfZero(total, "N2");
            row.Cells["average"].Value = Getting.StringEmptyIfZero(cost, "N2");
        }

        /// <summary>
        /// All buys date that determined the number of shares, the total cost, and the average cost.
        /// </summary>
        /// <param name="row">Current row</param>
        private void Buy(DataGridViewRow row)
        {
            Cleaning(row);

            double shares = Getting.DoubleFromCell(row.Cells["share"]);
            double cost = Getting.DoubleFromCell(row.Cells["cost"]);
            double total = shares * cost;

            sub_share += shares;
            sub_total += total;

            // Shows the running pool total, not this purchase alone; buying 100 at 10 after an
            // opening of 50 at 20 shows 2,000.00 and an average of 13.33.
            row.Cells["total"].Value = Getting.StringEmptyIfZero(sub_total, "N2");
            row.Cells["average"].Value = Getting.StringEmptyIfZero(Average_Cost(), "N2");

            Transaction(row);
        }

        /// <summary>
        /// Final row encoded that determined the closing balance and update the DT Max value from
        /// the List <ventes>
        /// </summary>
        /// <param name="row">Current row</param>
        private void Closing(DataGridViewRow row)
        {
            // Uses 0 when either value is zero; for example, a pool with shares but zero cost
            // shows no average.
            double average = sub_total == 0f || sub_share == 0f ? 0f : sub_total / sub_share;

            // The closing row always shows the tax year chosen in preferences, not a date entered
            // by the user.
            row.Cells["date"].Value = f.pref.taxyear.ToString();
            row.Cells["share"].Value = sub_share.ToString("N4");
            row.Cells["total"].Value = sub_total.ToString("N2");
            row.Cells["average"].Value = Getting.StringEmptyIfZero(average, "N2");

            // Sales cells are blanked first so a year with no sales shows empty cells instead of
            // figures from an earlier pass.
            row.Cells["number"].Value = string.Empty;
            row.Cells["proceed"].Value = string.Empty;
            row.Cells["acb"].Value = string.Empty;
            row.Cells["expense"].Value = string.Empty;
            row.Cells["gain"].Value = string.Empty;

            if (ventes.Count > 0)
            {
                // Only sales whose date falls in the preferred tax year show here; other years
                // stay in ventes.
                int index = ventes.FindIndex(x => x.taxyear == f.pref.taxyear);

                if (index > -1)
                {
                    row.Cells["number"].Value = ventes[index].transactions;
                    row.Cells["proceed"].Value = ventes[index].proceed;
                    row.Cells["acb"].Value = ventes[index].acb;
                    row.Cells["expense"].Value = ventes[index].expense;
                    row.Cells["gain"].Value = ventes[index].gain;
                }
            }
        }

        /// <summary>
        /// Reset every variables used into the Calcul and the List<ventes>
        /// </summary>
        private void Reset()
        {
            // number restarts at zero so the transaction numbers go 1, 2, 3 down the grid on each
            // pass.
            sub_share = 0f;
            sub_total = 0f;
            number = 0;

            ventes.Clear();
        }

        /// <summary>
        /// All reverse split (Consolidation) rows that change the total number of shares and the average cost
        /// </summary>
        /// <param name="row">Current row</param>
        private void Reverse(DataGridViewRow row)
        {
            Cleaning(row);

            // An empty factor leaves the pool unchanged but still numbers the row.
            if (row.Cells["factor"].Value != null)
            {
                double factor = Getting.DoubleFromCell(row.Cells["factor"]);

                //It would be impossible to divide by zero.
                if (factor != 0)
                {
                    // Shares fall while the total cost stays the same, so the average rises; 300
                    // shares with a factor of 3 become 100.
                    sub_share /= factor;

                    //Reverse split / Total number of shares (original) / Factor => N4
                    row.Cells["share"].Value = Getting.StringEmptyIfZero(sub_share, "N4");

                    
                    row.Cells["total"].Value = Getting.StringEmptyIfZero(sub_total, "N2");
                    row.Cells["average"].Value = Getting.StringEmptyIfZero(Average_Cost(), "N2");
                }
            }

            Transaction(row);
        }

        /// <summary>
        /// Sell shares from the current cost pool and update the Ventes variables for the current Taxyear
        /// </summary>
        /// <param name="row">Current row</param>
        private void Sell(DataGridViewRow row)
        {
            Cleaning(row);

            double acb;
            double shares = Getting.DoubleFromCell(row.Cells["share"]);     //Number of shares sold
            double proceed = Getting.DoubleFromCell(row.Cells["proceed"]);  //Total proceed
            double expense = Getting.DoubleFromCell(row.Cells["expense"]);  //Expenses and commission

            //Customized validations messages for english/français
            row.Cells["share"].ErrorText = string.Empty;

            //Number of shares sold cannot exceed the total number of shares.
            if (shares > sub_share)
            {
                shares = 0;
                proceed = 0;
                expense = 0;
                row.Cells["share"].ErrorText = f.pref.program_langue == "E" ? "Cannot sell more shares than you have." : "Impossible de vendre plus d'action que le total actuel.";
                row.Cells["share"].Value = null;
            }

            // The cost base is the average cost times the shares sold; selling 40 from 100 shares
            // costing 2,500.00 gives 1,000.00.
            acb = sub_share == 0f || sub_total == 0f ? 0f : (sub_total / sub_share) * shares;
            row.Cells["acb"].Value = acb.ToString("N2");
            // The average is read before the pool is reduced, so the row shows the cost per share
            // used for this sale.
            row.Cells["average"].Value = Getting.StringEmptyIfZero(Average_Cost(), "N2");


            // Taking away the ACB rather than a fresh cost keeps the average of the remaining
            // shares the same after a sale.
            sub_share = sub_share - shares;
            sub_total = sub_total - acb;


            // A negative result is a capital loss; a gain of exactly zero leaves the cell empty.
            double gains = proceed - acb - expense;
            row.Cells["total"].Value = Getting.StringEmptyIfZero(sub_total, "N2");
            row.Cells["gain"].Value = gains != 0 ? gains.ToString("N2") : null;


            //DT Max calculation includes the taxyear variable, that is used to specified for what year
            //those transactions are effectives.
            int year = Getting.CurrentyearFromCell(row.Cells["date"]);

            // Totals must be added before Transaction so the numbering does not depend on them;
            // the order could be swapped without effect.
            Gestion_Taxyear(row, year, shares, proceed, acb, expense, gains);
            Transaction(row);
        }

        /// <summary>
        /// All stock split rows that change the total number of shares and the average cost
        /// </summary>
        /// <param name="row">Current row</param>
        private void Split(DataGridViewRow row)
        {
            Cleaning(row);

            if (row.Cells["factor"].Value != null)
            {
                double factor = Getting.DoubleFromCell(row.Cells["factor"]);

                //It would be impossible to divide by zero.
                if (factor != 0)
                {
                    // Shares grow while the total cost stays the same, so the average per share
                    // falls; 100 shares with a factor of 2 become 200.
                    sub_share *= factor;

                    //Stock split / Total number of shares (original) * Factor => N4
                    row.Cells["share"].Value = Getting.StringEmptyIfZero(sub_share, "N4");
                    
                    row.Cells["total"].Value = Getting.StringEmptyIfZero(sub_total, "N2");
                    row.Cells["average"].Value = Getting.StringEmptyIfZero(Average_Cost(), "N2");
                }
            }

            Transaction(row);
        }

        /// <summary>
        /// Unlocked the hidden cell number from the current row.
        /// </summary>
        /// <param name="row">Current row</param>
        private void Transaction(DataGridViewRow row)
        {
            // Only buy, sell, split and reverse rows get a number; opening and closing rows do
            // not.
            row.Cells["number"].Value = ++number;
        }

        /// <summary>
        /// All information regarding the total income earned for a given securities and a specifed taxyear.
        /// The Ventes variables will be incremented according to the taxyear of each row.
        /// </summary>
        /// <param name="year">Taxyear</param>
        /// <param name="shares">Total number of shares</param>
        /// <param name="proceed">Total amount earned from the shares</param>
        /// <param name="acb">Adjusted cost base</param>
        /// <param name="expense">Total expenses incurred</param>
        /// <param name="gains">Total profits generated</param>
        private void Gestion_Taxyear(DataGridViewRow row, int year, double shares, double proceed, double acb, double expense, double gains)
        {
            // Looks up the year again from the same cell as year, so an entry is matched and
            // created under the same key.
            int curyear = Getting.CurrentyearFromCell(row.Cells["date"]);
            int i = ventes.FindIndex(x => x.taxyear == curyear);

            if (i > -1)
            {
                ventes[i].transactions += 1;
                ventes[i].shares += shares;
                ventes[i].acb += acb;
                ventes[i].proceed += proceed;
                ventes[i].expense += expense;
                ventes[i].gain += gains;
            }
            else
            {
                Ventes v = new Ventes();
                v.transactions += 1;
                v.taxyear = year;
                v.shares += shares;
                v.acb += acb;
                v.proceed += proceed;
                v.expense += expense;
                v.gain += gains;

                // Inserting before the first later year keeps ventes sorted by tax year, earliest
                // first.
                int later = ventes.FindIndex(x => x.taxyear > year);

                if (later == -1)
                    ventes.Add(v);
                else
                    ventes.Insert(later, v);
            }
        }
        #endregion
    }

    /// <summary>
    /// Variables used for DT Max Option 3 calculation
    /// </summary>
    public class Ventes
    {
        public int taxyear;
        public int transactions;
        public double shares;
        public double proceed;
        public double acb;
        public double expense;
        public double gain;
    }
}
