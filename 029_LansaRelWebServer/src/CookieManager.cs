/*
 * Parses a Cookie header string into a Hashtable from name to value, splitting parts on ';' and
 * then on the first '=' only.
 */
using System;
using System.Collections;


namespace LansaRel.WebServer
{
    /// <summary>
    /// CookieManager class derived from HashTable
    /// </summary>
	public class CookieManager : Hashtable
	{
        #region Constructors
		private CookieManager()
		{
		}

        #endregion

        #region Static Methods

        public static CookieManager Parse( string sRawCollection)
        {
            CookieManager cookieMgr = new CookieManager();

            if( sRawCollection == null || sRawCollection.Equals(string.Empty) )
                return cookieMgr;

            string[] cookies = sRawCollection.Split( new char[]{';'} );
            if( cookies.Length > 0 )
            {
                foreach(string s in cookies)
                {
                    string key;
                    string value;

                    // The limit of 2 keeps '=' inside values, so " b=x=y" gives key "b" and value
                    // "x=y"; keys are trimmed, values are not.
                    string[] nameValue = s.Split(new char[]{'='}, 2);
                    if(nameValue.Length == 2)
                    {
                        key = nameValue[0].Trim();
                        value = nameValue[1];
                    }
                    else
                    {
                        // A part with no '=' becomes a key with an empty value; an empty part from
                        // a trailing ';' gives key "".
                        key = s.Trim();
                        value = string.Empty;
                    }

                    // The first occurrence of a name wins, and later duplicates are dropped rather
                    // than making Add throw.
                    if( !cookieMgr.ContainsKey( key ) )
                        cookieMgr.Add( key, value );
                }
            }

            return cookieMgr;
        }

        #endregion
    }
}
