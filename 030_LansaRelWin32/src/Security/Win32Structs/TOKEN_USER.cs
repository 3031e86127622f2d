/*
 * Wraps one SID_AND_ATTRIBUTES that names the user account of a token.
 */
namespace LansaRel.Win32.Security.Win32Structs
{
public struct TOKEN_USER
{
    public SID_AND_ATTRIBUTES User;
};

}
