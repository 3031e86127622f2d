/*
 * Formats one property value from an unmanaged MAPI-style property array as text, reading its
 * fields at fixed byte offsets.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace OfficeUtil
{
    public class FSMapi
    {
        public FSMapi(){
        }
        /// <summary>
        /// Element i sits at the base address plus i*16, computed through a 32-bit integer, so i=2
        /// reads from offset 32. The valueType argument, not the element's own tag, picks the
        /// format, and an unlisted valueType returns null.
        /// </summary>
        public static unsafe String getValue(_SPropValue* lpsPValue, Int32 i, UInt32 valueType)
        {
            String propVal = null;
            try
            {

                _SPropValue* entry = (_SPropValue*)((Int32)lpsPValue + i * 16);
                // A tag whose low byte is 10 yields only a space and newline, whatever valueType
                // is.
                if ((((((*(Int32*)entry)) & 255)) == 10))
                {
                    propVal = propVal + " \n";
                }
                else
                {
                    switch (valueType)
                    {
                        case 3:
                            propVal = propVal + Convert.ToString((*(Int32*)((Int32)entry + 8)));
                            propVal = propVal + " \n";
                            break;
                        case 31:
                            {
                                // The value at offset 8 is a string pointer, which PtrToStringAuto
                                // reads as UTF-16 on Windows.
                                IntPtr ip = new IntPtr(*(Int32*)((Int32)entry + 8));
                                String s = Marshal.PtrToStringAuto(ip);
                                propVal = propVal + s + "\n";
                                break;
                            }
                        // Reads two consecutive 32-bit halves at offsets 8 and 12 and puts each on
                        // its own line.
                        case 64:
                            propVal = propVal + Convert.ToString((*(Int32*)((Int32)entry + 8)));
                            propVal = propVal + " \n";
                            propVal = propVal + Convert.ToString((*(Int32*)((Int32)entry + 12)));
                            propVal = propVal + " \n";
                            break;

                    }

                }
            }
            catch (Exception)
            {
                // Any read or conversion failure ends the value with a space and newline instead
                // of throwing.
                propVal = propVal + " \n";
            }
            return propVal;
        }
    }
}
