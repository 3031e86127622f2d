/*
 * Mirrors the native token statistics record field by field; sequential layout means the
 * declaration order must not change.
 */
using System;

namespace LansaRel.Win32.Security.Win32Structs
{
public struct TOKEN_STATISTICS
{
   public LUID                       TokenId;            // unique
   public LUID                       AuthenticationId;
   /// <summary>
   /// The native 64-bit large integer is read here as one Int64, not as separate low and high
   /// parts.
   /// </summary>
   public Int64                      ExpirationTime;     // Quad part!
   public TokenType                  TokenType;       
   public SecurityImpersonationLevel ImpersonationLevel; 
   public UInt32                     DynamicCharged;
   public UInt32                     DynamicAvailable;   
   public UInt32                     GroupCount;         
   public UInt32                     PrivilegeCount;     
   public LUID                       ModifiedId;         // unique
};

}
