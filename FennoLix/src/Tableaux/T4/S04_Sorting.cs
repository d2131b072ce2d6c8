/*
 * Turns raw rows into Medic records and sorts them by insertion on one column. Each record goes
 * before the first entry it should precede, and isOrder true gives ascending order. Records with
 * an empty key go before the first entry whose key is empty. Records with no position found are
 * appended. Fully empty records are always appended, so they gather at the end.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using FennoLix.Utiles;

namespace FennoLix.Tableaux.T4
{
 internal class S04_Sorting
 {
  public List<Medic> Sorting(List<string[]> liste, int columnindex, bool isOrder)
  {
   List<Medic> medicals = new List<Medic>();

   for (int i = 0; i < liste.Count; i++)
   {
    Medic Current = new Medic(liste[i]);
    int desindex = -1;
    // The first record and every empty record are appended without comparison.
    if (medicals.Count < 1)
    {
     medicals.Add(Current);
    }
    else if (Current.isEmpty)
    {
     medicals.Add(Current);
    }
    else
    {
     // A column index outside 0 to 9 leaves desindex at -1, so the record is appended and input
     // order is kept.
     switch (columnindex)
     {
      case 0: // '#'
       desindex = Get_Number_Index(medicals, Current, isOrder);
       break;
      case 1: // 'client'
       desindex = Get_String_Index(medicals, Current, isOrder, 1);
       break;
      case 2: // 'date'
       desindex = Get_Date_Index(medicals, Current, isOrder);
       break;
      case 3:
       desindex = Get_String_Index(medicals, Current, isOrder, 3);
       break;
      case 4: // 'retailer'
       desindex = Get_String_Index(medicals, Current, isOrder, 4);
       break;
      case 5: // 'description'
       desindex = Get_String_Index(medicals, Current, isOrder, 5);
       break;
      case 6: // 'fed_amount'
       desindex = Get_Amount_Index(medicals, Current, isOrder, 6);
       break;
      case 7: // 'que_amount'
       desindex = Get_Amount_Index(medicals, Current, isOrder, 7);
       break;
      case 8: // 'fed_result'
       desindex = Get_Amount_Index(medicals, Current, isOrder, 8);
       break;
      case 9: // 'que_result'
       desindex = Get_Amount_Index(medicals, Current, isOrder, 9);
       break;
     }
     if (desindex > -1)
     {
      medicals.Insert(desindex, Current);
     }
     else
     {
      medicals.Add(Current);
     }
    }
   }
   return medicals;
  }

  /// <summary>
  /// Ascending puts the record before the first larger number; with 1 and 3 in the list, 2 gets
  /// index 1. With no match, or no number, it goes before the first entry without a number.
  /// </summary>
  private int Get_Number_Index(List<Medic> med, Medic cur, bool isOrder)
  {
   int index = -1;
   if (cur.number != string.Empty)
   {
    if (isOrder)
    {
     index = med.FindIndex(x => Getting.IntFromString(cur.number) < Getting.IntFromString(x.number));
    }
    else
    {
     index = med.FindIndex(x => Getting.IntFromString(cur.number) > Getting.IntFromString(x.number));
    }
   }
   if (index == -1)
   {
    index = med.FindIndex(x => x.number == string.Empty);
   }
   return index;
  }
  /// <summary>
  /// &lt;= and &gt;= put the record before an equal amount, so later rows with the same amount come
  /// first. Entries with an empty amount are skipped in the comparison and used as the fallback,
  /// then the first fully empty record.
  /// </summary>
  private int Get_Amount_Index(List<Medic> med, Medic cur, bool isOrder, int i)
  {
   int index = -1;
   if (cur.table[i] != string.Empty)
   {
    if (isOrder)
    {
     index = med.FindIndex(x => x.table[i] != string.Empty && Getting.DoubleFromString(cur.table[i]) <= Getting.DoubleFromString(x.table[i]));
    }
    else
    {
     index = med.FindIndex(x => x.table[i] != string.Empty && Getting.DoubleFromString(cur.table[i]) >= Getting.DoubleFromString(x.table[i]));
    }
    if (index == -1)
    {
     index = med.FindIndex(x => x.table[i] == string.Empty);
    }
   }
   if (index == -1)
   {
    index = med.FindIndex(x => x.isEmpty);
   }
   return index;
  }
  /// <summary>
  /// Same rule as amounts but on parsed dates; the fallbacks are the first entry without a date,
  /// then the first fully empty record.
  /// </summary>
  private int Get_Date_Index(List<Medic> med, Medic cur, bool isOrder)
  {
   int index = -1;
   if (cur.date != string.Empty) // date
   {
    if (isOrder)
    {
     index = med.FindIndex(x => Getting.Get_Date(cur.date) <= Getting.Get_Date(x.date)); // date
    }
    else
    {
     index = med.FindIndex(x => Getting.Get_Date(cur.date) >= Getting.Get_Date(x.date));// date
    }
    if (index == -1)
    {
     index = med.FindIndex(x => x.date == string.Empty); // date
    }
   }
   if (index == -1)
   {
    index = med.FindIndex(x => x.isEmpty);
   }
   return index;
  }
  /// <summary>
  /// Walks the list and stops at the first entry whose value is empty or equal to the current one,
  /// so equal strings stay together. Otherwise it stops at the first entry the current value should
  /// precede, by case-sensitive culture comparison. An empty current value goes before the first
  /// entry with an empty value.
  /// </summary>
  private int Get_String_Index(List<Medic> med, Medic cur, bool isOrder, int col)
  {
   int index = -1;
   string cursor = cur.table[col];
   if (cursor != string.Empty)
   {
    for (int i = 0; i < med.Count; i++)
    {
     string row = med[i].table[col];
     if (row == string.Empty)
     {
      return i;
     }
     else
     {
      if (cursor == row)
      {
       return i;
      }
      else
      {
       if (isOrder)
       {
        if (string.Compare(cursor, row, false) == -1)
        {
         index = i;
         break;
        }
       }
       else
       {
        if (string.Compare(cursor, row, false) == 1)
        {
         index = i;
         break;
        }
       }
      }
     }
    }
   }
   if (index == -1)
   {
    index = med.FindIndex(x => x.table[col] == string.Empty);
   }
   return index;
  }
 }
}
