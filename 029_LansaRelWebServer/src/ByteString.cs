/*
 * A read-only window over part of a byte array, used to slice and split raw data without copying;
 * Substring and Split return further windows over the same array, and only GetBytes and GetString
 * copy bytes out.
 */
using System;
using System.Text;
using System.Collections;

namespace LansaRel.WebServer
{
    internal class ByteString
    {
        private byte[] _bytes;
        private int _offset;
        private int _length;
    
        public ByteString( byte[] bytes, int offset, int length )
        {
            _bytes  = bytes;
            _offset = offset;
            _length = length;
        }
    
        /// <summary>
        /// Returns the whole underlying array, not just the window; pair it with Offset and Length
        /// to read the slice.
        /// </summary>
        public byte[] Bytes
        {
            get { return _bytes; }
        }
    
        public bool IsEmpty
        {
            get { return _bytes == null || _length == 0; }
        }
    
        public int Length
        {
            get { return _length; }
        }
    
        public int Offset
        {
            get { return _offset; }
        }
    
        /// <summary>
        /// The index is relative to the window start, so this[0] is _bytes[_offset].
        /// </summary>
        public byte this[int index]
        {
            get { return _bytes[_offset + index]; }
        }
    
        public string GetString()
        {
            return GetString( System.Text.Encoding.UTF8 );
        }
    
        /// <summary>
        /// An empty or null-backed view gives string.Empty without calling the encoding.
        /// </summary>
        public string GetString( System.Text.Encoding enc )
        {
            if( IsEmpty )
                return string.Empty;

            return enc.GetString( _bytes, _offset, _length );
        }
    
        public byte[] GetBytes()
        {
            byte[] b = new byte[_length];
            if( _length > 0 )
                Buffer.BlockCopy( _bytes, _offset, b, 0, _length );

            return b;
        }
    
        // Same as String.IndexOf.
    
        public int IndexOf( char ch )
        {
            return IndexOf( ch, 0 );
        }
    
        // Same as String.IndexOf.
    
        public int IndexOf( char ch, int offset )
        {
            // Returns a position relative to the window, matching the indexer and Substring.
            for( int i = offset; i < _length; i++ )
            {
                if( this[i] == (byte)ch )
                    return i;
            }
            return -1;
        }
    
        // Same as String.Substring.
        public ByteString Substring( int offset )
        {
            return Substring( offset, _length - offset );
        }
    
        // Same as String.Substring.
        public ByteString Substring( int offset, int len )
        {
            // offset is relative to this window; for example, a view at array offset 10 with
            // Substring(2, 3) covers array bytes 12 to 14.
            return new ByteString( _bytes, _offset + offset, len );
        }
    
        // Same as String.Split.
    
        public ByteString[] Split( char sep )
        {
            ArrayList list = new ArrayList();
            int begin, end;
            begin = 0;
    
            // Runs of separators collapse, so "a,,b" gives "a" and "b", but a leading "," still
            // gives an empty first entry.
            while( begin < _length )
            {
                end = IndexOf( sep, begin );
                if( end < 0 )
                    break;
    
                list.Add( Substring( begin, end - begin ) );
                begin = end + 1;
    
                // Again, separator can appear more than once. Ignore it.
    
                while( begin < _length && this[begin] == (byte)sep )
                    begin++;    
            }
    
            // Text after the last separator becomes the final entry; a trailing separator adds
            // nothing.
            if( begin < _length )
                list.Add( Substring( begin ) );
    
            int size = list.Count;
    
            ByteString[] result = new ByteString[size];
            for( int i = 0; i < size; i++ )
                result[i] = (ByteString)list[i];    
    
            return result;
        }
    }
}
