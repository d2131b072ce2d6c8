/*
 * Returns an anonymized copy of an XML document. For each Applicant element it overwrites the name
 * and ident attributes, then rewrites or removes the values under descendant S elements whose k
 * attribute matches a key in the embedded AnonymNodes list. Replacement values are chosen by
 * applicant id from two fixed eight-entry arrays. An S element whose V child has type 7 gets a
 * key-specific string from SubstituteString; any other V child is removed.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace BRINEMEX.Utilities.Tools;

/// <summary>
/// A utility class that intends to anonymize a vile of XML data.
/// </summary>
public static class XiglAnonymizer
{
	private static readonly string strAnonXml = "<AnonymNodes><aK>102</aK><aK>107</aK><aK>1015</aK><aK>1016</aK><aK>1019</aK><aK>1020</aK><aK>1026</aK><aK>1028</aK><aK>1029</aK><aK>1055</aK><aK>11007</aK><aK>11017</aK><aK>11018</aK><aK>11019</aK><aK>11024</aK><aK>11025</aK><aK>11029</aK><aK>11030</aK><aK>11031</aK><aK>11037</aK><aK>11038</aK><aK>12302</aK><aK>12343</aK><aK>12478</aK><aK>12557</aK><aK>12571</aK><aK>12572</aK><aK>12573</aK><aK>12833</aK><aK>12893</aK><aK>13270</aK><aK>13293</aK><aK>13421</aK><aK>13422</aK><aK>13553</aK><aK>13602</aK><aK>13603</aK><aK>13605</aK><aK>13606</aK><aK>13611</aK><aK>13616</aK><aK>13617</aK><aK>13618</aK><aK>13620</aK><aK>13628</aK><aK>13635</aK><aK>13664</aK><aK>13667</aK><aK>13701</aK><aK>13705</aK><aK>13740</aK><aK>13775</aK><aK>13809</aK><aK>13835</aK><aK>13954</aK><aK>13959</aK><aK>14022</aK><aK>14023</aK><aK>14025</aK><aK>14051</aK><aK>14053</aK><aK>14066</aK><aK>14067</aK><aK>14068</aK><aK>14080</aK><aK>14103</aK><aK>14104</aK><aK>14107</aK><aK>14115</aK><aK>14203</aK><aK>14213</aK><aK>14216</aK><aK>14580</aK><aK>14620</aK><aK>15199</aK></AnonymNodes>";
	private static string[] ApplIDs = new[] { "Other", "One", "Two", "Three", "Four", "Five", "Six", "Seven" };
	private static string[] SINs = new[] { "111222444", "777888777", "777666777", "888888880", "123456782", "222444226", "777777772", "222444333" };

	public static XDocument Anonymize(XDocument allXml)
	{
		// Working on a copy leaves the caller's document unchanged.
		XDocument toReturn = new(allXml);
		XElement keysXml = XElement.Parse(strAnonXml);
		foreach( XElement Applicant in toReturn.Descendants("Applicant") )
		{
			// A missing id attribute, or a value that does not parse as an unsigned 16-bit number,
			// throws here.
			short applId = (short)Convert.ToUInt16(Applicant.Attribute("id").Value);
			// Ids above 7 fall back to index 0, so id 9 gets the name "UFAAAAOther".
			if( applId > 7 )
				applId = 0;
			if( Applicant.Attribute("name") != null )
				Applicant.Attribute("name").Value = "UFAAAA" + ApplIDs[applId];
			if( Applicant.Attribute("ident") != null )
				Applicant.Attribute("ident").Value = SINs[applId];

			// Every key is checked against the S descendants of this Applicant only, so elements
			// belonging to other applicants are left alone.
			foreach( XElement xeKw in keysXml.Descendants("aK") )
			{
				var q = Applicant.Descendants("S").
					Where(xEl => xEl.Attribute("k") != null).
					Where(xEl => xEl.Attribute("k").Value == xeKw.Value);
				foreach( XElement findElem in q )
				{
					if( findElem.Element("V") != null )
						ReplaceNodeValue(findElem, applId);
				}
			}
		}
		return toReturn;
	}


	private static void ReplaceNodeValue(XElement findElem, short applID)
	{
		// A V element without a type attribute throws here.
		if( findElem.Element("V").Attribute("type").Value == "7" )
			ReplaceStrValue(findElem, applID);
		else
			findElem.Element("V").Remove();
	}

	private static void ReplaceStrValue(XElement findElem, short applId)
	{
		string str = findElem.Element("V").Value;
		string newStr = SubstituteString(findElem.Attribute("k").Value, str, applId);
		findElem.Element("V").Value = newStr;
	}

	public static string SubstituteString(string key, string str2replace, short applId)
	{
		string toReturn = "";

		switch( key )
		{
			//Applicant Name
			case "102": //First
			case "1026": //Middle
			case "11017": //Last
				toReturn = "UFAAAA" + ApplIDs[applId];
				break;

			//SIN
			case "107": //SIN
			case "1028": //Previous SIN
			case "11019": //Old SIN
			case "11038": //New SIN
			case "13605": //Child SIN
				toReturn = SINs[applId];
				break;

			//Applicant Address Line 1
			case "1016": //Old St. No.
			case "1029": //Primary Mailing Addr
			case "11029": //Address - Residency
			case "11018":
			case "11024":
			case "11030":
			case "13611": //Child Adress
				toReturn = "1000 UFStreet";
				break;

			//Applicant Address Line 3
			case "1019":
			case "13553":
				toReturn = "H8T2X2";
				break;

			//Applicant Address Line 4
			case "1020":
			case "1055":
				toReturn = "514-555-5555";
				break;

			case "13617":
			case "15199":
			case "12478":
			case "13618":
			case "13628":
			case "13620":
			case "14580":
			case "14620":
			case "12571":
			case "12573":
			case "14203":
			case "14213":
			case "12572":
			case "13616":
			case "14216": 
				// These keys keep the shape of the original text and only have their digits
				// replaced.
				toReturn = ReplaceDigits(str2replace);
				break;

			case "13270": //Email
				toReturn = "a@a.ca";
				break;
			// Any key not listed above becomes "UFUnknown".
			default:
				toReturn = "UFUnknown";
				break;
		}
		return toReturn;
	}
	private static string ReplaceDigits(string str2replace)
	{
		// Null gives an empty string. Each digit becomes 9 and every other character is kept, so
		// "A1-23" becomes "A9-99".
		if( str2replace == null )
			return "";
		StringBuilder sb = new();
		foreach( char c in str2replace )
		{
			if( char.IsDigit(c) )
				sb.Append('9');
			else
				sb.Append(c);
		}
		return sb.ToString();
	}


}
