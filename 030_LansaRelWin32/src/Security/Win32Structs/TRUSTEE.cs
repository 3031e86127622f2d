/*
 * Mirrors the native trustee record: an optional nested trustee pointer and how it combines, the
 * form and type of the name, then the name pointer.
 */
using System;

namespace LansaRel.Win32.Security.Win32Structs
{
public struct TRUSTEE 
{
    IntPtr                            pMultipleTrustee;
    MULTIPLE_TRUSTEE_OPERATION        MultipleTrusteeOperation;
    TRUSTEE_FORM                      TrusteeForm;
    TRUSTEE_TYPE                      TrusteeType;
    IntPtr                            ptstrName;
};

}
