/*
 * Walks a byte buffer line by line, handing out ByteString views that share the buffer;
 * CurrentOffset shows where the next line starts.
 */
namespace LansaRel.WebServer {
	// ByteParser breaks a byte[] into lines and fields. The line ends with <CR><LF> or <LF>.

	internal class ByteParser {
		private byte[] _bytes;
		private int _pos;

		public ByteParser( byte[] bytes )
		{
			_bytes = bytes;
			_pos = 0;
		}

		public int CurrentOffset
		{
			get { return _pos; }
		}

		public ByteString ReadLine()
		{
			ByteString line = null;
    
			for( int i = _pos; i < _bytes.Length; i++ )
			{
				if( _bytes[i] == (byte)'\n' )
				{
					int count = i - _pos;
        
					// The count > 0 guard avoids reading the byte before _pos; a bare "\r\n"
					// yields an empty view, while null means the buffer is used up.
					if( count > 0 && _bytes[i - 1] == (byte)'\r' )
						count--;
        
					line = new ByteString( _bytes, _pos, count );
					_pos = i + 1;
        
					return line;
				}
			}
			if( _pos < _bytes.Length )
				line = new ByteString( _bytes, _pos, _bytes.Length - _pos );
    
			_pos = _bytes.Length;
			return line;
		}
	}
}
