/*
 * Keeps a set of IPv4 addresses as unsigned integers, each reduced by a fixed mask given at
 * construction. It answers whether an address falls in the same masked range as any stored one.
 * Add appends and marks the list unsorted; Check sorts on demand and then binary-searches, so many
 * adds followed by many checks sort only once.
 */
using System;
using System.Text;
using System.Collections;

namespace ZenreNo.Helpers
{
    public sealed class IPArrayList
    {
        /// <summary>
        /// Holds masked addresses as boxed uint values, in sorted order only while isSorted is
        /// true.
        /// </summary>
        ArrayList ipNumList = new ArrayList();
        private bool isSorted;
        private uint ipmask;

        public IPArrayList(uint mask)
        {
            this.ipmask = mask;
        }

        public uint Mask
        {
            get { return ipmask; }
        }

        public void Add(uint IPNum)
        {
            isSorted = false;
            ipNumList.Add(IPNum & ipmask);
        }

        public bool Check(uint IPNum)
        {
            bool flag = false;
            // An empty list returns false without sorting.
            if (ipNumList.Count > 0) {
                if (!isSorted) {
                    ipNumList.Sort();
                    isSorted = true;
                }

                // The probe is masked the same way as the stored entries, so both sides compare as
                // range prefixes.
                IPNum &= ipmask;
                if (ipNumList.BinarySearch(IPNum) >= 0)
                    flag = true;
            }
            return flag;
        }

        public void Clear()
        {
            ipNumList.Clear();
            isSorted = false;
        }

        public override string ToString()
        {
            StringBuilder returnStr = new StringBuilder();
            foreach (uint num in ipNumList) {
                if (returnStr.Length > 0)
                    returnStr.Append("\r\n");
                // Each mask-and-shift extracts one octet, highest first, so a stored 0xC0A80100
                // prints as 192.168.1.0. Entries are separated by CRLF in current list order.
                returnStr.Append(((int)num & 4278190080L) >> 24).Append('.');
                returnStr.Append(((int)num & 16711680) >> 16).Append('.');
                returnStr.Append(((int)num & 65280) >> 8).Append('.');
                returnStr.Append((int)num & 255);
            }
            return returnStr.ToString();
        }
    }
}
