/*
 * Keeps per-tax-year licence state in two places. Activation keys are read from per-year registry
 * values (PrimeKey, then AddKey2, AddKey3 and so on) and summed into paid and free return
 * allowances. A table of registered people is kept encrypted: a 14-byte header followed by 80-byte
 * records, mirrored in a hidden file, a backup copy of that file, and up to 64 registry values of
 * 2048 bytes each. Init must run first. It loads the keys, loads or merges the table into the
 * shared buffer, and subtracts the records already used from the allowance; later calls reuse this
 * cached state until a reset. RegisterUser adds or updates records, consumes allowance, and then
 * re-encrypts and writes both stores.
 */
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using Microsoft.Win32;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure;
using BRINEMEX.Utilities;
using Modules.WinContext.Secure;


namespace Modules.WinContext
{
    /// <summary>
    /// Verifies license keys stored in the registry and keeps track of registered users.
    /// </summary>
    public static class RegKeyVerifyer
    {
        /// <summary>
        /// Expanded at runtime through Environment.ExpandEnvironmentVariables. Every file path
        /// below is built under the resulting folder.
        /// </summary>
        private const string dirBase = @"%ALLUSERSPROFILE%";
        private const string dirTax = "LanraNo";
        private const string dirMellalia = "MellaLia";
        private const string UF_COUNT_FILE_2026 = "win32xxI.TX1";

        /// <summary>
        /// Path of the encrypted record file inside the dirTax folder. DummyFile is a second copy
        /// one level deeper, under dirMellalia. Write2ProtectFile refreshes the copy after each
        /// write, and GetAllRegisteredUsers uses it to restore the main file when that file is
        /// missing.
        /// </summary>
        private static string m_LicFile = Environment.ExpandEnvironmentVariables(dirBase) != null 
            ? Path.Combine(Environment.ExpandEnvironmentVariables(dirBase), dirTax, UF_COUNT_FILE_2026) 
            : Path.Combine(@"C:\ProgramData", dirTax, UF_COUNT_FILE_2026);
        private static string DummyFile = Environment.ExpandEnvironmentVariables(dirBase) != null
            ? Path.Combine(Environment.ExpandEnvironmentVariables(dirBase), dirTax, dirMellalia, UF_COUNT_FILE_2026)
            : Path.Combine(@"C:\ProgramData", dirTax, dirMellalia, UF_COUNT_FILE_2026);
        private const string fName = UF_COUNT_FILE_2026;
        /// <summary>
        /// Bit flags stored in byte 79 of each 80-byte user record. RegisterUser ORs them together,
        /// so one record can carry several flags, for example 0x41 for a free return that was
        /// e-filed.
        /// </summary>
        const byte PROTECT_MASK     = 0x80;
        const byte PROTECT_EFILE    = 0x01;
        const byte PROTECT_PRINT    = 0x02;
        const byte PROTECT_NETFILE  = 0x04;
        const byte PROTECT_PREPPRO  = 0x08;
        /// <summary>
        /// RegisterUser refuses to add the NETFILE bit to an existing record when the net-file
        /// count is already above this value. For example, 21 counted records are refused and 20
        /// are allowed.
        /// </summary>
        const byte NETFILE_COUNTER_LIMIT = 20;
        const byte PROTECT_FREERET = 0x40;

        /// <summary>
        /// The {0} slot takes the tax year, so every year has its own registry subkey under
        /// HKEY_CURRENT_USER holding PrimeKey, the AddKeyN values and the Lic1 to Lic64 blocks.
        /// </summary>
        private const string baseKey = @"Software\LanraNo\MellaLia " + "{0}";
        private const string pdfKey = @"Software\LanraNo\MellaLia\Export PDF";
        /// <summary>
        /// Built by CheckAddKeys during Init, then decremented by Init and RegisterUser as returns
        /// are used. GetSubsciptionCheck and SetProductCapabilities hand out this same object.
        /// </summary>
        private static SubscriptionCheck m_subscriptCheck = null;
        private static int subscriptNbr = 0;

        /// <summary>
        /// These fields are out targets of every UX.Reference call in this class, so each call
        /// overwrites them. The serial written into a new table header is whichever value the most
        /// recent call left here.
        /// </summary>
        private static string serial = "";
        /// <summary>
        /// Used only as the default when reading PrimeKey, so that ApplyActivationKey can tell a
        /// missing value apart from a stored one.
        /// </summary>
        private static readonly string defaultPKey = "$(ss";

        /// <summary>
        /// Shared outputs of UX.Reference. The SubscriptionCheck built in CheckAddKeys takes hasEf
        /// and hasPh from the last key that was checked, not from all keys.
        /// </summary>
        private static bool isFree = false, hasPh = false, hasEf = false;


        /// <summary>
        /// Decrypted record table: header bytes 0 to 13, then one record every 80 bytes from offset
        /// 14. Every scan stops at the first slot whose first byte is zero.
        /// </summary>
        static byte[] m_byteArrLicDecrypted;
        /// <summary>
        /// 131072 bytes, which equals the 64 registry values of 2048 bytes read in
        /// GetAllLicValueDecrypted, so the registry copy and the file copy hold the same amount.
        /// </summary>
        static int protectFileLen = 16384 * 8;
        /// <summary>
        /// Alias for the FREERET bit (64). RegisterUser uses it to test, clear and subtract the
        /// free-return flag.
        /// </summary>
        const int regkeylimit = PROTECT_FREERET;
        /// <summary>
        /// Set at the end of Init so that later Init calls return at once. SetProductCapabilities
        /// with bReset true clears it to force a full reload.
        /// </summary>
        static bool m_Init_Complete = false;
        /// <summary>
        /// Allowance totals. Init assigns them from the prime key (free is 4 when the key reports
        /// free, otherwise 0), and CheckAddKeys then adds each extra key's share.
        /// </summary>
        private static int m_TotalFreeReturns = 0, m_TotalPaidReturns = 0;

        #region helper methods

        /// <summary>
        /// Creates both folder levels when they are missing and marks them hidden and system. Any
        /// exception makes it return false, which stops Write2ProtectFile from writing.
        /// </summary>
        static bool CreatePath()
        {
            try
            {
                string dirBaseReal = Environment.ExpandEnvironmentVariables(dirBase);
                string taxPath = Path.Combine(dirBaseReal, dirTax);
                if (!Directory.Exists(taxPath))
                {
                    Directory.CreateDirectory(taxPath);
                }
                DirectoryInfo di = new DirectoryInfo(taxPath);
                // Attributes are set again even when the folder already existed, so a folder whose
                // attributes were changed gets them back on the next write.
                di.Attributes = FileAttributes.Hidden | FileAttributes.System | FileAttributes.Directory;
               
                string fullPath = Path.Combine(dirBaseReal, dirTax, dirMellalia);
                if (!Directory.Exists(fullPath))
                {
                    Directory.CreateDirectory(fullPath);
                }
                di = new DirectoryInfo(fullPath);
                di.Attributes = FileAttributes.Hidden | FileAttributes.System | FileAttributes.Directory;
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Walks AddKey2, AddKey3 and so on until a value is missing, adding each accepted key's
        /// returns to the running totals. It then builds the SubscriptionCheck from those totals.
        /// primeKey is seeded into the seen list so that a copy of it stored as an add key is not
        /// counted twice.
        /// </summary>
        private static SubscriptionCheck CheckAddKeys(RegistryKey regKey, short taxYear, string primeKey)
        {
            List<string> AllKeys = new List<string>();
            AllKeys.Add(primeKey);
            int nAdds = 2;
            string addKeyN;
            BrinemexErrorCodes ret = 0;
            // The loop also ends when UX.Reference itself returns KeysEndOfKeyArray. Any other
            // nonzero result skips that key and moves on to the next name.
            while (ret != BrinemexErrorCodes.KeysEndOfKeyArray)
            {
                addKeyN = string.Format("AddKey{0}", nAdds);
                string storedKey = (string)regKey.GetValue(addKeyN, null);
                if (storedKey != null)
                {
                    // Overwrites the shared serial, subscriptNbr and flag fields with this key's
                    // values.
                    ret = UX.Reference(storedKey, out serial, out subscriptNbr, taxYear, out isFree, out hasPh, out hasEf);
                    if (ret == 0)
                    {
                        // A repeated key, whether equal to the prime key or to an earlier add key,
                        // is deleted from the registry. The next Init then no longer sees it.
                        if (AllKeys.Contains(storedKey))
                        {   // counted with prime key
                            regKey.DeleteValue(addKeyN, false);
                        }
                        else
                        {
                            AllKeys.Add(storedKey);
                            // Keys with 'T' as their third character add no paid returns. The same
                            // character test in GetActivationKeys reports 0 paid for them.
                            if (storedKey[2] != 'T')
                            {
                                m_TotalPaidReturns += subscriptNbr;
                            }
                            // Example: the prime key gives 10 paid plus free, so 10 paid and 4
                            // free. Then AddKey2 with 5 paid and not free gives 15 paid and 4
                            // free, and ActiveSubscription is true because 19 > 0.
                            if (isFree)
                                m_TotalFreeReturns += 4;
                        }
                    }
                }
                else
                {
                    ret = BrinemexErrorCodes.KeysEndOfKeyArray;
                }
                nAdds += 1;
            }
            m_subscriptCheck = new SubscriptionCheck()
            {
                TaxYEar = taxYear,
                SubscriptionsAvailable = m_TotalPaidReturns,
                FreeReturnsAvailable = m_TotalFreeReturns,
                HasEfile = hasEf,
                HasPhoneSupport = hasPh,
            };
            m_subscriptCheck.ActiveSubscription = m_TotalPaidReturns + m_TotalFreeReturns > 0;
            return m_subscriptCheck;
        }

        /// <summary>
        /// Splits the encrypted bytes into 2048-byte registry values Lic1, Lic2 and so on. It
        /// writes only the blocks that start before ptr, which is the end of the used records.
        /// </summary>
        private static void Write2Registry(byte[] encryptedArr, int ptr, RegistryKey regKey2013)
        {
            //save to registry
            byte[] encryLicByte1K = new byte[2048];
            // Example: ptr 5000 writes the blocks at offsets 0, 2048 and 4096 as Lic1 to Lic3. The
            // block at 6144 is not below 5000, so the loop stops there.
            for (int nVal = 1; nVal < 65; nVal++)
            {
                int nMovePtr2Arr = 2048 * (nVal - 1);
                if (ptr <= nMovePtr2Arr)
                    break;
                Array.Copy(encryptedArr, nMovePtr2Arr, encryLicByte1K, 0, 2048);
                string strLic = string.Format("Lic{0}", nVal.ToString());
                regKey2013.SetValue(strLic, encryLicByte1K);
            }
        }

        /// <summary>
        /// Writes the encrypted table to m_LicFile and then replaces DummyFile with a fresh copy of
        /// it. It returns false only when the folders could not be prepared.
        /// </summary>
        private static bool Write2ProtectFile(byte[] encryptedArr)
        {
            bool ret = true;
            if (CreatePath())
            {
                //save to Protect File
                using (FileStream FileStreamOut = File.OpenWrite(m_LicFile))
                {
                    FileStreamOut.Write(encryptedArr, 0, encryptedArr.Length);
                    // The stream is closed before File.Copy so that the copy reads the fully
                    // flushed file, and so that the source is no longer held open by this stream.
                    FileStreamOut.Close();
                    // File.Copy without overwrite fails when the target exists, so the old copy is
                    // deleted first.
                    File.Delete(DummyFile);
                    File.Copy(m_LicFile, DummyFile);
                    FileInfo fi = new FileInfo(DummyFile);
                    fi.Attributes = FileAttributes.Hidden;
                }
            }
            else
            {
                return false;
            }         
            return ret;
        }

        /// <summary>
        /// A table counts as valid only when its first four bytes decode to the "UBOX" header. This
        /// is the only check applied to decrypted data, whether it comes from the file or from the
        /// registry.
        /// </summary>
        private static bool IsValidByteArray(byte[] byteArrDecrypted)
        {
            bool ret = false;
            byte[] x = new byte[4];
            Array.Copy(byteArrDecrypted, x, 4);

            if (Encoding.UTF8.GetString(x) == "UBOX")
            {
                // found file
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Record layout: SIN in bytes 0 to 10, birth date in bytes 11 to 20, UTF-8 name from byte
        /// 21, status in byte 79. Unwritten bytes stay zero, so the name ends with the zero byte
        /// that GetUserStruct looks for. ptr is advanced by 80 so the caller can append the next
        /// record.
        /// </summary>
        private static void AddUser2ByteArray(string SIN, string Birth, string Name, byte status, ref int ptr)
        {
            byte[] arr2Add = new byte[80];
            Encoding.UTF8.GetBytes(Helpers.Format11SIN(SIN), 0, 11, arr2Add, 0);// SIN
            Encoding.UTF8.GetBytes(Birth, 0, 10, arr2Add, 11);//DoB
            // Names come through CheckTruncateName with a limit of 57 characters. An ASCII name
            // therefore ends by byte 77 and leaves at least one zero byte before the status.
            Encoding.UTF8.GetBytes(Name, 0, Name.Length, arr2Add, 21);// Name
            arr2Add[79] = status;// 1:EFILE 2:PRINT 4:NETFILE 8:PREP BY PRO 64:FREE
            arr2Add.CopyTo(m_byteArrLicDecrypted, ptr);
            ptr += 80;
        }

        /// <summary>
        /// Decodes the 80-byte record at ptr in the shared table. It returns null for an empty
        /// slot, which is a record whose first zero byte falls before the name field.
        /// </summary>
        private static RegisteredUser GetUserStruct(int ptr)
        {
            byte[] arrCurr = new byte[80];
            Array.Copy(m_byteArrLicDecrypted, ptr, arrCurr, 0, 80);
            string strCurr = Encoding.UTF8.GetString(arrCurr);
            RegisteredUser reg = new RegisteredUser();
            reg.Ident = strCurr.Substring(0, 11);
            reg.DoB = strCurr.Substring(11, 10);
            // For a blank slot the SIN starts with a zero, so the index is 0 and the method
            // returns null. Example: a 8-character name in bytes 21 to 28 puts the zero at 29, so
            // the name length is 8.
            int nLen = strCurr.IndexOf((char)0);
            if (nLen < 21)// found blank space
                return null;
            nLen -= 21;

            reg.Name = strCurr.Substring(21, nLen);
            reg.Status = arrCurr[79];
            reg.IsFree = (reg.Status & PROTECT_FREERET) != 0;
            // Position number counted from 1: offset 14 gives 14/80 + 1 = 1, offset 94 gives 2,
            // and offset 174 gives 3.
            reg.ItemNbr = ptr / 80 + 1;
            reg.IsEFiled = (reg.Status & PROTECT_EFILE) != 0;
            reg.IsPrinted = (reg.Status & PROTECT_PRINT) != 0;
            reg.IsNetFiled = (reg.Status & PROTECT_NETFILE) != 0;
            reg.IsPrepByPro = (reg.Status & PROTECT_PREPPRO) != 0;
            return reg;
        }

        /// <summary>
        /// Rebuilds the encrypted table from the Lic1 to Lic64 values of the year's registry key.
        /// Each value is placed at its 2048-byte offset, reading stops at the first missing value,
        /// and the whole buffer is then decrypted.
        /// </summary>
        private static byte[] GetAllLicValueDecrypted(short taxYear)
        {
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(string.Format(baseKey, taxYear), true);
            int pItem = 0;
            const int keyBlockLen = 2048;//Adjust nVal for loop if limit changed;
            byte[] arrFromRegistry = new byte[protectFileLen];
            // The 64 iterations times 2048 bytes match protectFileLen. The comment on keyBlockLen
            // refers to this bound.
            for (int nVal = 1; nVal < 65; nVal++)
            {
                string strLic = string.Format("Lic{0}", nVal);
                byte[] arrByte = (byte[])regKey.GetValue(strLic, null);
                if (arrByte == null)
                    break;
                int aPtr = keyBlockLen * (nVal - 1);
                Array.Copy(arrByte, 0, arrFromRegistry, aPtr, arrByte.Length);
                pItem += keyBlockLen;
            }
            // When there is no Lic1 value at all, there is nothing to decrypt and the caller falls
            // back to the file or to a new table.
            if (pItem == 0)// no reg user
                return null;
            // The full 131072-byte buffer is decrypted, including any zero tail beyond the stored
            // blocks. The header check is what decides whether the result is usable.
            byte[] byteArrDecrypted = DecryptArray(arrFromRegistry);
            if (!IsValidByteArray(byteArrDecrypted))
                return null;
            regKey.Close();
            return byteArrDecrypted;
        }

        /// <summary>
        /// Loads the record table into m_byteArrLicDecrypted from three sources in priority order.
        /// A valid file is merged with the registry copy. A registry copy alone is adopted and
        /// written back to the file. With neither, a new table is made containing only a header.
        /// </summary>
        private static bool GetAllRegisteredUsers(short taxYear)
        {
            bool ret = false;
            // When only the backup exists, it is first copied back to the main path so that the
            // read below uses it.
            if (!File.Exists(m_LicFile) && File.Exists(DummyFile))
            {
                File.Copy(DummyFile, m_LicFile);
            }
            if (File.Exists(m_LicFile))
            {
                try
                {
                    using (FileStream FS = File.Open(m_LicFile, FileMode.OpenOrCreate))
                    {
                        if (FS.Length > 0)
                        {
                            byte[] encryptedTextBytes = new byte[protectFileLen];
                            // Reads at most protectFileLen bytes. Shorter files leave the rest of
                            // the buffer zero.
                            int arrByteLen = (int)FS.Length < protectFileLen ? (int)FS.Length : protectFileLen;
                            FS.Read(encryptedTextBytes, 0, arrByteLen);
                            byte[] byteArrDecrypted = DecryptArray(encryptedTextBytes);
                            ret = IsValidByteArray(byteArrDecrypted);
                            if (ret)
                            {
                                m_byteArrLicDecrypted = byteArrDecrypted;
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            // Read in every case. It either feeds the merge or serves as the only source when the
            // file was unusable.
            byte[] arrFromRegistry = GetAllLicValueDecrypted(taxYear);
            // When the file was valid, the result becomes that of the merge. The merge returns
            // true only when it wrote something, so an already matching pair of stores yields
            // false here even though the table loaded.
            if (ret)
            {
                ret = CheckMergeUserArrays(arrFromRegistry, taxYear);
            }
            else if (arrFromRegistry != null)
            {
                // The registry table becomes the working table, and the file is rebuilt from it so
                // that both stores agree.
                m_byteArrLicDecrypted = arrFromRegistry;
                byte[] x = new byte[4];
                Array.Copy(arrFromRegistry, x, 4);
                if (Encoding.UTF8.GetString(x) == "UBOX")
                {
                    // found file
                    ret = Write2ProtectFile(EncryptArray(arrFromRegistry));
                }
            }
            else
            {
                // A new table: "UBOX" at bytes 0 to 3, then the ASCII serial and tax year. A
                // six-character serial plus a four-digit year fills bytes 4 to 13, ending where
                // the first record starts at 14.
                m_byteArrLicDecrypted = new byte[protectFileLen - 20];
                byte[] bs = Encoding.ASCII.GetBytes("UBOX");
                bs.CopyTo(m_byteArrLicDecrypted, 0);// first 4 bytes ="UBOX005674"
                byte[] bs6 = Encoding.ASCII.GetBytes(serial + taxYear.ToString());
                bs6.CopyTo(m_byteArrLicDecrypted, 4);
            }
            return ret;
        }

        /// <summary>
        /// Scans the file table (the shared buffer) and the registry table side by side in 80-byte
        /// steps, and records the last occupied offset of each. Registry users missing from the
        /// file are added to the file buffer. When anything differs, the buffer is encrypted and
        /// written to both stores.
        /// </summary>
        private static bool CheckMergeUserArrays(byte[] arrFromRegistry, short taxYear)
        {
            bool ret = false;
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(string.Format(baseKey, taxYear), true);

            List<RegisteredUser> IssuesReg = new List<RegisteredUser>();
            List<RegisteredUser> IssuesFile = new List<RegisteredUser>();
            int pArrFile = 0, nFileItem = 0;
            int ptr;
            int pArrReg = 0, nRegItem = 0;
            const int hdrLen = 14;
            ptr = hdrLen;
            pArrReg = ptr;
            // Without registry data the scan is skipped, leaving pArrFile at 0 and pArrReg at 14.
            // needChange therefore starts true, and the file table is written back to both stores
            // with ptr 14, which writes Lic1 only.
            if (arrFromRegistry != null)
            {
                ptr = hdrLen;
                // The scan stops at the first offset where both tables have an empty slot, so an
                // empty slot in only one of them does not end it.
                while (ptr < protectFileLen)
                {
                    RegisteredUser reg1 = GetUserStruct(ptr);
                    if (reg1 != null)
                    {
                        IssuesFile.Add(reg1);
                        pArrFile = ptr;
                        nFileItem += 1;
                    }
                    RegisteredUser reg2 = GetUserStruct(ptr, arrFromRegistry);
                    if (reg2 != null)
                    {
                        IssuesReg.Add(reg2);
                        pArrReg = ptr;
                        nRegItem += 1;
                    }
                    if (reg1 == null && reg2 == null)
                        break;
                    ptr += 80;
                }
            }
            // Differing last-record offsets mean the two tables hold different numbers of records.
            bool needChange = (pArrFile != pArrReg);
            using (List<RegisteredUser>.Enumerator ie = IssuesReg.GetEnumerator())
            {
                while (ie.MoveNext())
                {
                    RegisteredUser rg = ie.Current;
                    // A person is matched on birth date and identifier only, so a name difference
                    // alone does not cause a copy.
                    if (IssuesFile.Find(r => r.DoB == rg.DoB && r.Ident == rg.Ident) == null)
                    {
                        AddUser2ByteArray(rg.Ident, rg.DoB, rg.Name, rg.Status, ref pArrFile);
                        needChange = true;
                    }
                }
            }
            // The registry write uses ptr from the scan, so Write2Registry stores the blocks up to
            // the first offset where both tables were empty.
            if (needChange)
            { 
                byte[] encryptedArr = EncryptArray(m_byteArrLicDecrypted);
                Write2Registry(encryptedArr, ptr, regKey);
                ret = Write2ProtectFile(encryptedArr);
            }
            return ret;
        }

        /// <summary>
        /// Same decoding as the other overload, but it reads from the given array instead of the
        /// shared table. IsPrepByPro is not filled in; the raw Status byte still carries that bit,
        /// and Status is what the merge copies.
        /// </summary>
        private static RegisteredUser GetUserStruct(int ptr, byte[] arrFromRegistry)
        {
            byte[] arrCurr = new byte[80];
            Array.Copy(arrFromRegistry, ptr, arrCurr, 0, 80);
            string strCurr = Encoding.UTF8.GetString(arrCurr);
            RegisteredUser reg = new RegisteredUser();
            reg.Ident = strCurr.Substring(0, 11);
            reg.DoB = strCurr.Substring(11, 10);
            int nLen = strCurr.IndexOf((char)0);
            if (nLen < 21)// found blank space
                return null;
            nLen -= 21;

            reg.Name = strCurr.Substring(21, nLen);
            reg.Status = arrCurr[79];
            reg.IsFree = (reg.Status & PROTECT_FREERET) != 0;
            reg.ItemNbr = ptr / 80 + 1;
            reg.IsEFiled = (reg.Status & PROTECT_EFILE) != 0;
            reg.IsPrinted = (reg.Status & PROTECT_PRINT) != 0;
            reg.IsNetFiled = (reg.Status & PROTECT_NETFILE) != 0;
            return reg;
        }


        /// <summary>
        /// Encrypts with the platform's default SymmetricAlgorithm, using the ASCII bytes of
        /// UX.Intract() and UX.Intracted() as key and IV. DecryptArray reverses this, so both must
        /// use the same pair.
        /// </summary>
        private static byte[] EncryptArray(byte[] clearTextBytes)
        {
            SymmetricAlgorithm Rijn = SymmetricAlgorithm.Create();
            MemoryStream _MSOut = new MemoryStream();

            byte[] rgbKey = Encoding.ASCII.GetBytes(UX.Intract());
            byte[] rgbIV = Encoding.ASCII.GetBytes(UX.Intracted());

            CryptoStream _CSOut = new CryptoStream(_MSOut, Rijn.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
            _CSOut.Write(clearTextBytes, 0, clearTextBytes.Length);
            _CSOut.Close();
            return _MSOut.ToArray();
        }

        /// <summary>
        /// Same as the overload above, but only the first arrLen bytes are encrypted.
        /// </summary>
        private static byte[] EncryptArray(byte[] clearTextBytes, int arrLen)
        {
            SymmetricAlgorithm Rijn = SymmetricAlgorithm.Create();
            MemoryStream _MSOut = new MemoryStream();

            byte[] rgbKey = Encoding.ASCII.GetBytes(UX.Intract());
            byte[] rgbIV = Encoding.ASCII.GetBytes(UX.Intracted());

            CryptoStream _CSOut = new CryptoStream(_MSOut, Rijn.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
            _CSOut.Write(clearTextBytes, 0, arrLen);
            _CSOut.Close();
            return _MSOut.ToArray();
        }

        /// <summary>
        /// Decrypts with the same algorithm, key and IV as EncryptArray.
        /// </summary>
        private static byte[] DecryptArray(byte[] encryptedTextBytes)
        {
            SymmetricAlgorithm Rijn = SymmetricAlgorithm.Create();
            MemoryStream _MSOut = new MemoryStream();

            byte[] rgbKey = Encoding.ASCII.GetBytes(UX.Intract());
            byte[] rgbIV = Encoding.ASCII.GetBytes(UX.Intracted());
            // Any exception during decryption is swallowed, and whatever output was produced so
            // far is returned. Callers rely on IsValidByteArray to reject the result.
            try
            {
                CryptoStream _CSOut = new CryptoStream(_MSOut, Rijn.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                _CSOut.Write(encryptedTextBytes, 0, encryptedTextBytes.Length);
                _CSOut.Close();
            }
            catch
            { }
            return _MSOut.ToArray();
        }

        /// <summary>
        /// Expects Base64 text as produced by EncryptString1, and returns the decrypted bytes as
        /// UTF-8 text.
        /// </summary>
        private static string DecryptString(string t2d)
        {
            byte[] encRtf = Convert.FromBase64String(t2d);
            SymmetricAlgorithm Rijn = SymmetricAlgorithm.Create();
            MemoryStream _MSOut = new MemoryStream();

            byte[] rgbKey = Encoding.ASCII.GetBytes(UX.Intract());
            byte[] rgbIV = Encoding.ASCII.GetBytes(UX.Intracted());

            CryptoStream _CSOut = new CryptoStream(_MSOut, Rijn.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
            _CSOut.Write(encRtf, 0, encRtf.Length);

            _CSOut.Close();
            return Encoding.UTF8.GetString(_MSOut.ToArray());
        }

        /// <summary>
        /// Encrypts the UTF-8 bytes of the text and returns them as Base64, the form DecryptString
        /// reads.
        /// </summary>
        private static string EncryptString1(string t2e)
        {
            byte[] clearTextBytes = System.Text.Encoding.UTF8.GetBytes(t2e);
            SymmetricAlgorithm Rijn = SymmetricAlgorithm.Create();
            MemoryStream _MSOut = new MemoryStream();

            byte[] rgbKey = Encoding.ASCII.GetBytes(UX.Intract());
            byte[] rgbIV = Encoding.ASCII.GetBytes(UX.Intracted());

            CryptoStream _CSOut = new CryptoStream(_MSOut, Rijn.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
            _CSOut.Write(clearTextBytes, 0, clearTextBytes.Length);
            _CSOut.Close();
            return Convert.ToBase64String(_MSOut.ToArray());
        }

        /// <summary>
        /// Same encryption as EncryptString1, but it returns the raw encrypted bytes instead of
        /// Base64.
        /// </summary>
        private static byte[] EncryptString(string t2e)
        {
            byte[] clearTextBytes = Encoding.UTF8.GetBytes(t2e);
            SymmetricAlgorithm Rijn = SymmetricAlgorithm.Create();
            MemoryStream _MSOut = new MemoryStream();

            byte[] rgbKey = Encoding.ASCII.GetBytes(UX.Intract());
            byte[] rgbIV = Encoding.ASCII.GetBytes(UX.Intracted());

            CryptoStream _CSOut = new CryptoStream(_MSOut, Rijn.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
            _CSOut.Write(clearTextBytes, 0, clearTextBytes.Length);
            _CSOut.Close();
            return _MSOut.ToArray();
        }

        /// <summary>
        /// Shortens a name longer than the limit by cutting the word before the last space down to
        /// its first letter plus a dot, and keeping the last word in full. Example with limit 15
        /// and "AAAA BBBBBB CCCCCC" (18 characters): the last space is at 11, the room left is 15 -
        /// 7 = 8, the cut part is "AAAA B.", and the result is "AAAA B. CCCCCC".
        /// </summary>
        private static string CheckTruncateName(string name, int nameLenLimit = 57)
        {
            int lenIn = name.Length;
            if (lenIn <= nameLenLimit)
                return name;
            int posLastSpace = name.LastIndexOf(" ");
            // Room left for the part before the last word once the last word and its leading space
            // are reserved. The abbreviated part is cut to this length when it is still too long.
            int stopBeforeLen = nameLenLimit - (lenIn - posLastSpace);
            string partName = name.Substring(0, posLastSpace);
            int posFirstName = partName.LastIndexOf(" ");
            partName = partName.Substring(0, posFirstName + 2) + ".";
            if (partName.Length <= stopBeforeLen)
            {
                return partName + name.Substring(posLastSpace);
            }
            partName = partName.Substring(0, stopBeforeLen);
            return partName + name.Substring(posLastSpace);
        }

        #endregion helper methods

        /// <summary>
        /// check if two keys are equal, treating '0' and 'O' as the same character.
        /// </summary>
        /// <param name="key1"></param>
        /// <param name="key2"></param>
        /// <returns></returns>
        private static bool KeysAreEqual(string key1, string key2)
        {
            // Example: "AB0C" and "ABOC" match, because only the digit-zero and letter-O pair may
            // differ, position by position, in strings of equal length.
            if (key1 == key2)
                return true;
            // When key1 has neither character, any difference means the keys are not equal, even
            // if key2 contains one of them.
            if (key1.Contains("0") || key1.Contains("O"))
            { // check for '0' and 'O' match only
                if (key1.Length != key2.Length)
                    return false;
                for (int ij = 0; ij < key1.Length; ij++)
                {
                    if (key1[ij] != key2[ij])
                    {
                        if (key1[ij] == '0' && key2[ij] == 'O')
                            continue;
                        if (key2[ij] == '0' && key1[ij] == 'O')
                            continue;
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the highest product type found among the stored activation keys.
        /// </summary>
        /// <param name="taxYear"></param>
        /// <returns></returns>
        public static ProductType GetProductType(short taxYear, ref string serial, ref string allKeysOrdered)
        {
            // Picks the key whose third character sits furthest right in the types string, and
            // takes that key's serial. Example: keys with 'S' then 'V' set tmpType to 1 and then
            // 3, and allKeysOrdered becomes "Vkey Skey ". A key that raises the type is put in
            // front, and any other key is appended.
            int tmpType = -1;
            string types = "DSPVOTX";
            IEnumerable<ActivationKey> keys = GetActivationKeys(taxYear);
            foreach (ActivationKey key in keys)
            {
                // Reads the formatted key from GetActivationKeys, so the index refers to the
                // formatted text.
                char c = key.Key[2];
                int n = types.IndexOf(c);
                if (n > tmpType)
                {
                    tmpType = n;
                    serial = key.Serial;
                    allKeysOrdered = key.Key + " " + allKeysOrdered;
                }
                else
                {
                    allKeysOrdered += " " + key.Key;
                }
            }
            // With no keys, tmpType stays -1 and the cast through byte gives the ProductType value
            // 255.
            return (ProductType)(byte)tmpType;
        }

        /// <summary>
        /// Runs Init and then fills cap from the key list and the cached SubscriptionCheck. The
        /// available counts already have used records subtracted.
        /// </summary>
        public static void SetProductCapabilities(Capabilities cap, short taxYear, bool bReset = false)
        {
            // Clearing the flag makes Init rebuild the totals and reload the table, for example
            // after ApplyActivationKey stored a new key.
            if (bReset)
                m_Init_Complete = false;
            if (!Init(taxYear))
            {
                // license file error
                return;
            }
            string Serial = "";
            string allKeysOrdered = "";
            cap.ResetCapabilities(GetProductType(taxYear, ref Serial, ref allKeysOrdered), GetActivationKeys(taxYear));
            cap.FreeReturnsAvailable = m_subscriptCheck.FreeReturnsAvailable;
            cap.PaidReturnsAvailable = m_subscriptCheck.SubscriptionsAvailable;
            int nSerial = 0;
            // A non-numeric serial leaves nSerial at 0, so the result is "000000". A serial of
            // "5674" becomes "005674".
            int.TryParse(Serial, out nSerial);
            cap.Serial = string.Format("{0:000000}", nSerial);
            cap.AllCDKeys = allKeysOrdered;
            ConfigValues.Instance.Serial = cap.Serial;
        }

        /// <summary>
        /// Loads the licence state once per process: the prime key sets the base totals,
        /// CheckAddKeys adds the extra keys, GetAllRegisteredUsers loads the table, and the used
        /// records are then subtracted. It returns false without setting the flag when the year
        /// key, the prime key or the prime key check fails.
        /// </summary>
        public static bool Init(short taxYear)
        {
            if (m_Init_Complete)
                return true;
            // Opened writable because CheckAddKeys may delete duplicate add-key values.
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(string.Format(baseKey, taxYear), true);
            if (regKey == null)
            {
                //no reg, License file corrupted or not there.. or duplicate
                return false;
            }
            string primeKey = (string)regKey.GetValue("PrimeKey", null);
            if (primeKey == null)
            {
                //no reg, License file corrupted or not there.. or duplicate
                return false;
            }
            // Assigns m_TotalPaidReturns directly from the prime key, which resets the running
            // total before CheckAddKeys adds to it.
            BrinemexErrorCodes ret = UX.Reference(primeKey, out serial, out m_TotalPaidReturns, taxYear, out isFree, out hasPh, out hasEf);
            if (ret != 0)
                // Not a genuine product / taxYear mismatch
                return false;
            m_TotalFreeReturns = isFree ? 4 : 0;

            m_subscriptCheck = CheckAddKeys(regKey, taxYear, primeKey);
            // Its return value is ignored. Even when no table could be loaded, a header-only table
            // is in place, so the scans below have a buffer to read.
            GetAllRegisteredUsers(taxYear);
            m_Init_Complete = true;

            int totalPaid, totalFree, totPaidReturns, totFreeReturns;
            // Example: 15 paid and 4 free available, with 3 paid and 1 free record stored, leave
            // 12 paid and 3 free.
            if (GetCountUsed(out totalPaid, out totalFree, out totPaidReturns, out totFreeReturns) > 0)
            {
                m_subscriptCheck.FreeReturnsAvailable -= totalFree;
                m_subscriptCheck.SubscriptionsAvailable -= totalPaid;
                m_subscriptCheck.ActiveSubscription = m_subscriptCheck.FreeReturnsAvailable + m_subscriptCheck.SubscriptionsAvailable > 0;
            }
            regKey.Close();
            return true;
        }


        /// <summary>
        /// Register Users who are filing with MellaLia... if the person is already registered, update the protection status.
        /// </summary>
        /// <param name="SIN"></param>
        /// <param name="DoB"></param>
        /// <param name="Name"></param>
        /// <param name="taxYear"></param>
        /// <returns></returns>
        public static BrinemexErrorCodes RegisterUser(string SIN, string DoB, string Name, short taxYear, byte nProtectType)
        {
            // Adds a person, or adds protection bits to an existing record matched on formatted
            // SIN and birth date. Free versus paid is decided against the allowance, and on
            // success both the file and the registry are rewritten.
            if (!Init(taxYear))
            {
                // bad or missing UF Count File
                return BrinemexErrorCodes.KeysBadKey; //-4;
            }
            SIN = StringFormatter.FormatSIN(SIN);
            if (SIN.Length != 11)
            {
                throw new KnownException(ExceptionCodes.InvalidSIN);   
            }
            if (DoB.Length != 10)
            {
                throw new KnownException(ExceptionCodes.InvalidDate);               
            }

            // Keeps the name short enough to fit the record's name field ahead of the status byte.
            Name = CheckTruncateName(Name);
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(string.Format(baseKey, taxYear), true);
            if (regKey == null)
            {
                return BrinemexErrorCodes.KeysBadFile;//-5;
            }
            int ptr;
            int nCountPeopleUsed, nCountFreeUsed, NumberEfiled, NumberNetfiled;
            // Counts are taken before the scan. The free and paid counters are then raised locally
            // so that the final total check includes the new person.
            GetCountUsedFiled(out nCountPeopleUsed, out nCountFreeUsed, out NumberEfiled, out NumberNetfiled);
            bool isUpdate = false;
            // The loop does not stop at a match, so ptr always ends at the first empty slot. That
            // is where a new record is appended, and it bounds the registry write.
            for (ptr = 14; m_byteArrLicDecrypted[ptr] != 0 && ptr < protectFileLen; ptr += 80)
            {
                RegisteredUser reg = GetUserStruct(ptr);
                if (reg == null)
                {
                    // sometimes there are zeros in the middle and the file seems corrupted
                    break;
                }
                if (reg.Ident == SIN && reg.DoB == DoB)
                {                   
                    // NumberNetfiled comes from GetCountUsedFiled, which counts records without
                    // the PREPPRO bit.
                    if ((nProtectType & PROTECT_NETFILE) > 0 && !reg.IsNetFiled && NumberNetfiled > NETFILE_COUNTER_LIMIT)
                    {
                        regKey.Close();                     
                        return BrinemexErrorCodes.KeysUserLimitExceded; //-7;
                    }
                    // A record that is already paid never gains the free bit. Example: a request
                    // of 0x41 on a paid record becomes 0x01.
                    if (!reg.IsFree && (nProtectType & regkeylimit) > 0)
                    {
                        nProtectType -= regkeylimit; // stop election of FREE Return when paid Return exists
                    }
                    // A free record asked for without the free bit becomes paid, if a subscription
                    // is left. Example: status 0x41 with request 0x02 and 3 subscriptions left
                    // becomes 0x01, then 0x03, leaving 2 subscriptions.
                    if ((nProtectType & regkeylimit) == 0 && reg.IsFree)
                    {// paid returns regep was initialy free so change to paid returns
                        if (m_subscriptCheck.SubscriptionsAvailable > 0) 
                        {                           
                            reg.Status -= regkeylimit;// "stop" free return counting
                            m_subscriptCheck.SubscriptionsAvailable--;                                                       
                        }
                        else
                        {
                            return BrinemexErrorCodes.KeysUserLimitExceded;//"The count for paid subscription is exceeded -7";//
                        }
                    }
                    else if (reg.Status == (reg.Status | nProtectType))
                    {
                        return BrinemexErrorCodes.KeysDuplicateKey; //-6; // same SIN already protected with same protection method, do nothing
                    }
                    // The new status is written straight into byte 79 of the record in the shared
                    // table, and is persisted with the rest of the table below.
                    reg.Status |= nProtectType;
                    m_byteArrLicDecrypted[ptr + 79] = reg.Status;
                    isUpdate = true;
                }
            }
            if (!isUpdate)
            {
                // With free returns used up (for example 4 of 4), a free request drops the free
                // bit and is treated as paid.
                if ((nProtectType & regkeylimit) > 0 && nCountFreeUsed >= m_TotalFreeReturns)
                {
                    nProtectType -= regkeylimit;
                }
                // A free slot consumes one free return. Otherwise a paid slot is taken, and if
                // none is left the call fails with the limit code.
                if ((nProtectType & regkeylimit) > 0 && nCountFreeUsed < m_TotalFreeReturns)
                {
                    nCountFreeUsed++;
                }
                else if (nCountPeopleUsed < m_TotalPaidReturns)
                {
                    nCountPeopleUsed++;
                    m_subscriptCheck.SubscriptionsAvailable--;
                }
                else
                {
                    regKey.Close();
                    return BrinemexErrorCodes.KeysUserLimitExceded; //-7;
                }
            }
            // A new record must fit before the end of the table, and the combined count must stay
            // within the combined allowance.
            if (ptr + 80 < protectFileLen 
                && nCountPeopleUsed + nCountFreeUsed <= m_TotalPaidReturns + m_TotalFreeReturns)
            {
                if (!isUpdate)
                {
                    byte uStatus = nProtectType;
                    // Appends at the first empty slot and moves ptr past it, so Write2Registry
                    // includes the new record.
                    AddUser2ByteArray(SIN, DoB, Name, uStatus, ref ptr);
                }
                // The same encrypted bytes go to the file and to the registry, keeping both copies
                // identical.
                byte[] encryLicByte = EncryptArray(m_byteArrLicDecrypted);
                Write2ProtectFile(encryLicByte);
                Write2Registry(encryLicByte, ptr, regKey);
            }
            else
            {
                regKey.Close();
                return BrinemexErrorCodes.KeysUserLimitExceded; //-7; // too many people
            }
            regKey.Close();
            return BrinemexErrorCodes.KeysOK;
        }

        /// <returns>total registered SIN</returns>
        public static int GetCountUsed(out int totalPaidUsed, out int totalFreeUsed, out int totPaidReturns, out int totFreeReturns)
        {
            // Counts stored records by the free bit. It returns -1 before Init, leaving the used
            // counts at 0 while the out totals still carry whatever is cached.
            totalPaidUsed = totalFreeUsed = 0;
            totPaidReturns = m_TotalPaidReturns;
            totFreeReturns = m_TotalFreeReturns;
            if (!m_Init_Complete)
            {
                return -1;
            }
            for (int ptr = 14; m_byteArrLicDecrypted[ptr] != 0 && ptr < protectFileLen; ptr += 80)
            {
                RegisteredUser reg = GetUserStruct(ptr);
                if (reg == null)
                    break;
                if (reg.IsFree)
                    totalFreeUsed++;
                else
                    totalPaidUsed++;
            }
            return totalPaidUsed + totalFreeUsed;
        }

        /// <summary>
        /// Like GetCountUsed, but it also counts the e-filed records, and counts as net-filed every
        /// record whose PREPPRO bit is clear.
        /// </summary>
        public static int GetCountUsedFiled(out int totalPaidUsed, out int totalFreeUsed, out int NumberEfiled, out int NumberNetfiled)
        {
            totalPaidUsed = totalFreeUsed = NumberEfiled = NumberNetfiled = 0;
            if (!m_Init_Complete)
            {
                return -1;
            }
            for (int ptr = 14; m_byteArrLicDecrypted[ptr] != 0 && ptr < protectFileLen; ptr += 80)
            {
                RegisteredUser reg = GetUserStruct(ptr);
                if (reg == null)
                    break;
                if (reg.IsEFiled)
                    NumberEfiled++;
                if (!reg.IsPrepByPro)
                    NumberNetfiled++;
                if (reg.IsFree)
                    totalFreeUsed++;
                else
                    totalPaidUsed++;
            }
            return totalPaidUsed + totalFreeUsed;
        }

        /// <summary>
        /// Returns "" when the export key or the value is missing.
        /// </summary>
        public static string GetLastPdfName()
        {
            string fileName = "";
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(pdfKey, true);
            if (regKey != null)
            {
                fileName = (string)regKey.GetValue("LastPDF", "");
                regKey.Close();
            }
            return fileName;
        }

        /// <summary>
        /// Creates the export key when it is missing. It returns true whenever no exception is
        /// thrown.
        /// </summary>
        public static bool SaveLastPdfName(string fileName)
        {
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(pdfKey, true);
            if (regKey == null)
            {
                regKey = Registry.CurrentUser.CreateSubKey(pdfKey);
            }
            regKey.SetValue("LastPDF", fileName);
            regKey.Close();
            return true;
        }

        /// <summary>
        /// Returns the cached object built by Init. It already reflects the returns used so far,
        /// and RegisterUser keeps decrementing it.
        /// </summary>
        public static SubscriptionCheck GetSubsciptionCheck(short taxYear)
        {
            if (!Init(taxYear))
            {
                //no reg, License file corrupted or not there.. or duplicate
                return null;
            }
            return m_subscriptCheck;
        }

        /// <summary>
        /// Add the activation key to the registry
        /// </summary>
        /// <param name="keyCode"></param>
        /// <param name="taxYear"></param>
        /// <returns>Returns the key if the code was valid, otherwise null.</returns>
        public static ActivationKey ApplyActivationKey(string keyCode, short taxYear)
        {
            // Accepts a key only when UX.Reference returns 0. The first accepted key becomes
            // PrimeKey, and later ones go to the first unused AddKeyN name. A key equal to a
            // stored one (treating zero and O as the same) comes back with Key set to "Used", and
            // nothing is written.
            BrinemexErrorCodes ret = UX.Reference(keyCode, out serial, out subscriptNbr, taxYear, out isFree, out hasPh, out hasEf);
            if (ret != 0)
            {
                //not a genuine key
                return null;
            }
            ActivationKey newKey = new ActivationKey()
            {
                Key = keyCode,
                FreeReturns = isFree ? 4 : 0,
                PaidReturns = subscriptNbr,
                HasEfile = hasEf,
                HasNetfile = !hasEf,
            };
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(string.Format(baseKey, taxYear), true);
            if (regKey == null)
            {
                regKey = Registry.CurrentUser.CreateSubKey(string.Format(baseKey, taxYear));
            }
            // The sentinel default separates "no prime key yet" from a stored one, which decides
            // whether this key becomes the prime key or an add key.
            string primeKey = (string)regKey.GetValue("PrimeKey", defaultPKey);
            if (primeKey != null && primeKey != defaultPKey)
            {
                if (KeysAreEqual(primeKey, keyCode))
                {
                    newKey.Key = "Used";
                    return newKey;
                }
                //parse through add keys   
                int nAdds = 2;
                string addKeyN = "";
                BrinemexErrorCodes err = 0;
                // The loop stops at the first missing name. addKeyN still holds that name when it
                // exits, so after AddKey2 and AddKey3 the new key is written to AddKey4.
                while (err == 0)
                {
                    addKeyN = string.Format("AddKey{0}", nAdds);
                    string storedKey = (string)regKey.GetValue(addKeyN, null);
                    if (storedKey != null)
                    {
                        if (KeysAreEqual(storedKey, keyCode))
                        {
                            newKey.Key = "Used";
                            return newKey;
                        }
                    }
                    else
                    {
                        err = BrinemexErrorCodes.KeysEndOfKeyArray;
                    }
                    nAdds += 1;
                }
                //create a new key
                regKey.SetValue(addKeyN, keyCode);
            }
            else
            {
                // A key starting with "ADD" is returned as null when no prime key exists, and
                // nothing is stored.
                if (keyCode.StartsWith("ADD"))
                {
                    return null;//can't have an 'add key' for a prime key
                }
                //set the prime key
                regKey.SetValue("PrimeKey", keyCode);
            }
            return newKey;
        }

        /// <summary>
        /// return the activation keys in order
        /// </summary>
        /// <param name="taxYear"></param>
        /// <returns></returns>
        public static IEnumerable<ActivationKey> GetActivationKeys(short taxYear)
        {
            // Lists the prime key and then AddKey2 onward, in registry order. It stops at the
            // first missing name, or when UX.Reference returns KeysEndOfKeyArray, and skips keys
            // with any other nonzero result. Every check overwrites the shared serial and flag
            // fields.
            List<ActivationKey> list = new List<ActivationKey>();

            BrinemexErrorCodes ret = 0;
            int nAdds = 1;
            string addKeyN;
            while (ret != BrinemexErrorCodes.KeysEndOfKeyArray)
            {
                ActivationKey newKey = new ActivationKey();
                // Step 1 reads PrimeKey and later steps read AddKey2, AddKey3 and so on, so no
                // AddKey1 is ever read.
                addKeyN = (nAdds == 1 ? "PrimeKey" : string.Format("AddKey{0}", nAdds));
                RegistryKey regKey = Registry.CurrentUser.OpenSubKey(string.Format(baseKey, taxYear), true);
                if (regKey == null)
                {
                    regKey = Registry.CurrentUser.CreateSubKey(string.Format(baseKey, taxYear));
                }
                string storedKey = (string)regKey.GetValue(addKeyN);
                if (storedKey != null)
                {
                    ret = UX.Reference(storedKey, out serial, out subscriptNbr, taxYear, out isFree, out hasPh, out hasEf);
                    if (ret == 0)
                    {
                        newKey.Key = StringFormatter.FormatLicenseKey(storedKey);
                        newKey.HasEfile = hasEf;
                        newKey.HasNetfile = !hasEf;
                        newKey.PaidReturns = subscriptNbr;
                        // Tested on the formatted key, matching the 'T' test that CheckAddKeys
                        // applies to the raw stored key.
                        if (newKey.Key[2] == 'T')
                        {
                            newKey.PaidReturns = 0; // Non-extendable product
                        }
                        newKey.FreeReturns = isFree ? 4 : 0;
                        newKey.Serial = serial;
                        list.Add(newKey);
                    }
                }
                else
                {
                    ret = BrinemexErrorCodes.KeysEndOfKeyArray;
                }
                nAdds += 1;
            }
            return list;
        }

        /// <summary>
        /// return the Registered users.
        /// </summary>
        /// <param name="taxYear"></param>
        /// <returns></returns>
        public static IEnumerable<RegisteredUser> GetRegisteredUsers(short taxYear)
        {
            // Iterator method: Init and the scan run only when the caller starts enumerating, not
            // when this method is called.
            if (!Init(taxYear))
            {
                yield break;
            }
            if (m_byteArrLicDecrypted == null) 
            {
                yield break; 
            }
            int ptr;
            // Yields records from offset 14 in 80-byte steps, and ends at the first empty or
            // undecodable slot.
            for (ptr = 14; m_byteArrLicDecrypted[ptr] != 0 && ptr < protectFileLen; ptr += 80)
            {
                RegisteredUser reg = GetUserStruct(ptr);
                if (reg == null)
                {
                    // sometimes there are zeros in the middle and the file seems corrupted
                    yield break;
                }
                yield return reg;
            }
        }

        /// <summary>
        /// Matches on formatted SIN and birth date only; the name argument is not compared.
        /// NotChecked is returned both for "not found" and for an Init failure.
        /// </summary>
        public static ReturnRegStatus IsPersonRegistered(short taxYear, string SIN, string dob, string name)
        {
            SIN = StringFormatter.FormatSIN(SIN);
            if (!Init(taxYear))
            {
                //no reg, License file corrupted or not there.. or duplicate
                return ReturnRegStatus.NotChecked;
            }
            if (m_byteArrLicDecrypted == null)
            {
                // no user registered
                return ReturnRegStatus.NotChecked;
            }
            for (int ptr = 14; m_byteArrLicDecrypted[ptr] != 0 && ptr < protectFileLen; ptr += 80)
            {
                RegisteredUser reg = GetUserStruct(ptr);
                if (reg == null)
                {
                    //file corrupted
                    break;
                }
                if (reg.Ident == SIN && reg.DoB == dob)
                {
                    if (reg.IsFree)
                        return ReturnRegStatus.FreeRegistered;
                    return ReturnRegStatus.PaidRegistered;
                }
            }
            return ReturnRegStatus.NotChecked;
        }

        /// <summary>
        /// Returns true at once whenever a SubscriptionCheck is cached, whatever the year.
        /// Otherwise it reports whether the year's PrimeKey passes UX.Reference. It creates the
        /// year key when that key is missing.
        /// </summary>
        public static bool CheckRegPrimeKey(short taxYear)
        {
            bool isValidPrimeKey = false;
            if (m_subscriptCheck != null)
            {
                return true;
            }
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(string.Format(baseKey, taxYear), true);
            if (regKey == null)
            {
                regKey = Registry.CurrentUser.CreateSubKey(string.Format(baseKey, taxYear));
            }
            string primeKey = (string)regKey.GetValue("PrimeKey", null);
            if (primeKey != null)
            {
                isValidPrimeKey = UX.Reference(primeKey, out serial, out subscriptNbr, taxYear, out isFree, out hasPh, out hasEf) == 0;
            }
            return isValidPrimeKey;
        }

        /// <summary>
        /// Returns the stored prime key when UX.Reference returns 0 for it, and null when the key
        /// is missing or rejected. Like the method above, it creates the year key when it is
        /// missing.
        /// </summary>
        public static string GetRegPrimeKey(short taxYear)
        {
            string primeKey = "";
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(string.Format(baseKey, taxYear), true);
            if (regKey == null)
            {
                regKey = Registry.CurrentUser.CreateSubKey(string.Format(baseKey, taxYear));
            }
            primeKey = (string)regKey.GetValue("PrimeKey", null);
            if (primeKey != null && UX.Reference(primeKey, out serial, out subscriptNbr, taxYear, out isFree, out hasPh, out hasEf) != 0)
            {
                primeKey = null;
            }
            return primeKey;
        }
    }
}
