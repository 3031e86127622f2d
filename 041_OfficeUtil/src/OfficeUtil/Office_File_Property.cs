/*
 * Holds a file's summary, document-summary, media and custom properties as name/value arrays of
 * 18, 15, 10 and 100 slots. The file-name constructor allocates the arrays, fills defaults,
 * records the file name and open mode, clears validity and then loads the properties, and isValid
 * reports the outcome. Custom entries go through AppendCustomProp, and CustomPropCount marks the
 * next free slot.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualC;
using System.Runtime.CompilerServices;

namespace OfficeUtil
{
    public partial class Office_File_Property
    {
        /// <summary>
        /// FOPDataTypes has only constants, so this instance holds no data and the values are read
        /// through the type.
        /// </summary>
        public Office_File_Property.FOPDataTypes DataTypes;
        public Office_File_Property.Props[] SummaryProperties,DocSummaryProperties,MediaSummaryProperties,CustomProperties;
        public bool isValid
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return validity;
            }
        }
        /// <summary>
        /// Counts the filled CustomProperties slots and is also the index the next append writes.
        /// </summary>
        public Int32 CustomPropCount;
        [MiscellaneousBits(1)]
        public struct FOPDataTypes
        {
            public const Int32 _Boolean = 0;
            public const Int32 _Date = 1;
            public const Int32 _String = 2;
            public const Int32 _Number = 3;
        };

        [MiscellaneousBits(1)]
        public class Props
        {
            public String Name,Value;
            public Int32 ID;
            public ushort vt;
            public Props(string Name, Int32 ID, ushort vt)
            {
                this.Name = Name;
                this.ID = ID;
                this.vt = vt;
            }
            /// <summary>
            /// Leaves vt at 0.
            /// </summary>
            public Props(string Name, Int32 ID)
            {
                this.Name = Name;
                this.ID = ID;
            }
        };
        /// <summary>
        /// The returned buffer is a BSTR allocated by the marshaller, so the caller owns it and
        /// must release it with Marshal.FreeBSTR.
        /// </summary>
        private unsafe ushort* StringToChars(String STR)
        {
            IntPtr ip = Marshal.StringToBSTR(STR); // Marshal.StringToBSTR creates the buffer and returns the ushort * as a void *
            return (ushort*)ip.ToPointer();
        }
        [return: MarshalAs(UnmanagedType.U1)]
        private Boolean AppendCustomProp(String Name,String Value)
        {
            try
            {
                // Once 100 entries exist, or if the array was never allocated, this write throws
                // and the method returns false without changing the count.
                CustomProperties[CustomPropCount] = new Props(Name, 0);
                CustomProperties[CustomPropCount].Value = Value;
                CustomPropCount ++;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Parses a null-terminated UTF-16 timestamp by position: year from characters 0-3, month
        /// 5-6, day 8-9, hour 11-12, minute 14-15 and second 17-18, skipping the separator
        /// characters between them without checking them. Input shorter than 19 characters throws
        /// ArgumentOutOfRangeException and a non-numeric field throws FormatException, with the
        /// earlier outputs already written.
        /// </summary>
        private unsafe void DecodeDateTime(ushort* _DateTime, Int32* YY, Int32* MM, Int32* DD, Int32* hh, Int32 *mm, Int32* ss)
        {
            String s = new String((char*)_DateTime);
            String yy = s.Substring(0, 4);
            *YY = Convert.ToInt32(yy);
            s = s.Remove(0, 5);
            String mon = s.Substring(0, 2);
            *MM = Convert.ToInt32(mon);
            s = s.Remove(0, 3);
            String dt = s.Substring(0, 2);
            *DD = Convert.ToInt32(dt);
            s = s.Remove(0, 3);
            String hr = s.Substring(0, 2);
            *hh = Convert.ToInt32(hr);
            s = s.Remove(0, 3);
            String mi = s.Substring(0, 2);
            *mm = Convert.ToInt32(mi);
            s = s.Remove(0, 3);
            String ss2 = s.Substring(0, 2);
            *ss = Convert.ToInt32(ss2);

        }
        /// <summary>
        /// Leaves every property array null and validity false, so isValid is false and
        /// AppendCustomProp fails.
        /// </summary>
        public Office_File_Property()
        {
            DataTypes = new Office_File_Property.FOPDataTypes();
        }
        public Office_File_Property(String FileName,[MarshalAs(UnmanagedType.U1)] Boolean UseStgOpenStorageEx)
        {
            DataTypes = new Office_File_Property.FOPDataTypes();
            CustomPropCount = 0;
            SummaryProperties = new Props[18];
            DocSummaryProperties = new Props[15];
            MediaSummaryProperties = new Props[10];
            CustomProperties = new Props[100];
            SetSummaryPropertiesDefault();
            SetDocSummaryPropertiesDefault();
            SetMediaSummaryPropertiesDefault();
            this.FileName = FileName;
            this.UseStgOpenStorageEx = UseStgOpenStorageEx;
            // LoadFileProperty runs last, after the arrays, defaults, FileName and
            // UseStgOpenStorageEx are in place. Validity starts false, and isValid reports
            // whatever it holds afterwards.
            validity = false;
            LoadFileProperty();
        }
        private Boolean validity, UseStgOpenStorageEx;
        private String FileName;
    }
}
