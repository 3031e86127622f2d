// Stand-in for Microsoft SQL Server: the TDS data types and tokens that System.Data.SqlClient reads and
// writes (TYPE_INFO, values, COLMETADATA/ROW, ENVCHANGE, ERROR, DONE, RETURNVALUE).
using System.Globalization;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
	class TdsWriter
	{
		readonly MemoryStream ms = new MemoryStream();
		public void Byte(int b) => ms.WriteByte((byte)b);
		public void Bytes(byte[] b) => ms.Write(b, 0, b.Length);
		public void U16(int v) => Bytes(BitConverter.GetBytes((ushort)v));
		public void U32(uint v) => Bytes(BitConverter.GetBytes(v));
		public void I32(int v) => Bytes(BitConverter.GetBytes(v));
		public void U64(ulong v) => Bytes(BitConverter.GetBytes(v));
		public void BVarChar(string s) { Byte(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
		public void UsVarChar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
		public byte[] ToArray() => ms.ToArray();

		// A token whose body is preceded by its ushort length.
		public void Token(int type, Action<TdsWriter> body)
		{
			var b = new TdsWriter();
			body(b);
			byte[] bytes = b.ToArray();
			Byte(type);
			U16(bytes.Length);
			Bytes(bytes);
		}

		public void EnvChange(int type, byte[] newValue, byte[] oldValue) => Token(0xE3, t =>
		{
			t.Byte(type);
			t.Byte(newValue.Length); t.Bytes(newValue);
			t.Byte(oldValue.Length); t.Bytes(oldValue);
		});

		public void EnvChange(int type, string newValue, string oldValue) => Token(0xE3, t =>
		{
			t.Byte(type); t.BVarChar(newValue); t.BVarChar(oldValue);
		});

		public void Error(int number, int cls, string message) => Token(0xAA, t =>
		{
			// The state byte is always 1 here, whereas SQL Server sends each error's own state.
			t.I32(number); t.Byte(1); t.Byte(cls);
			t.UsVarChar(message.Length > 4000 ? message.Substring(0, 4000) : message);
			// The procedure name is always empty and the line number always 1, whereas SQL Server
			// sends the procedure and line the error was raised in.
			t.BVarChar(Environment.MachineName); t.BVarChar(""); t.I32(1);
		});

		public const int More = 0x01, Err = 0x02, Count = 0x10, Attn = 0x20;
		public void Done(int token, int status, int curCmd, long count)
		{
			Byte(token); U16(status); U16(curCmd); U64((ulong)Math.Max(count, 0));
		}
	}

	class TdsReader
	{
		readonly byte[] d;
		public int Pos;
		public TdsReader(byte[] data, int pos) { d = data; Pos = pos; }
		public bool End => Pos >= d.Length;
		public byte Byte() => d[Pos++];
		public byte Peek() => d[Pos];
		public ushort U16() { var v = BitConverter.ToUInt16(d, Pos); Pos += 2; return v; }
		public uint U32() { var v = BitConverter.ToUInt32(d, Pos); Pos += 4; return v; }
		public ulong U64() { var v = BitConverter.ToUInt64(d, Pos); Pos += 8; return v; }
		public byte[] Bytes(int n) { var b = new byte[n]; Array.Copy(d, Pos, b, 0, n); Pos += n; return b; }
		public string Chars(int n) { var s = Encoding.Unicode.GetString(d, Pos, n * 2); Pos += n * 2; return s; }
		public void SkipAllHeaders() { Pos += (int)BitConverter.ToUInt32(d, Pos); }
	}

	// One TDS data type (TYPE_INFO) with the reading and writing of its values.
	class TdsType
	{
		public byte Type;
		public int MaxLen;
		public byte Precision, Scale;
		public byte[] Collation = DefaultCollation;

		// LCID 0x0409, SQL_Latin1_General_CP1_CI_AS.
		public static readonly byte[] DefaultCollation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
		static readonly DateTime Base1900 = new DateTime(1900, 1, 1);

		bool IsByteLen => Type is 0x26 or 0x68 or 0x6D or 0x6F or 0x6E or 0x24 or 0x6A or 0x6C;
		bool IsUShortLen => Type is 0xA5 or 0xA7 or 0xAD or 0xAF or 0xE7 or 0xEF;
		bool IsLongLen => Type is 0x22 or 0x23 or 0x63;
		bool IsChar => Type is 0xA7 or 0xAF or 0xE7 or 0xEF or 0x23 or 0x63;
		bool IsUnicode => Type is 0xE7 or 0xEF or 0x63;
		bool IsPlp => IsUShortLen && MaxLen == 0xFFFF;

		static int FixedLen(byte t) => t switch
		{
			0x1F => 0, 0x30 => 1, 0x32 => 1, 0x34 => 2, 0x38 => 4, 0x7F => 8, 0x3B => 4, 0x3E => 8,
			0x3A => 4, 0x3D => 8, 0x3C => 8, 0x7A => 4, _ => -1
		};

		// Result column type for a value type read from PostgreSQL.
		public static TdsType ForClr(Type t)
		{
			if (t == typeof(int)) return new TdsType { Type = 0x26, MaxLen = 4 };
			if (t == typeof(long)) return new TdsType { Type = 0x26, MaxLen = 8 };
			if (t == typeof(short)) return new TdsType { Type = 0x26, MaxLen = 2 };
			if (t == typeof(byte)) return new TdsType { Type = 0x26, MaxLen = 1 };
			if (t == typeof(bool)) return new TdsType { Type = 0x68, MaxLen = 1 };
			if (t == typeof(double) || t == typeof(decimal)) return new TdsType { Type = 0x6D, MaxLen = 8 };
			if (t == typeof(float)) return new TdsType { Type = 0x6D, MaxLen = 4 };
			if (t == typeof(DateTime) || t == typeof(DateOnly)) return new TdsType { Type = 0x6F, MaxLen = 8 };
			if (t == typeof(Guid)) return new TdsType { Type = 0x24, MaxLen = 16 };
			if (t == typeof(byte[])) return new TdsType { Type = 0xA5, MaxLen = 0xFFFF };
			return new TdsType { Type = 0xE7, MaxLen = 0xFFFF };
		}

		public static TdsType ReadInfo(TdsReader r)
		{
			var t = new TdsType { Type = r.Byte() };
			// A type code outside these branches throws NotSupportedException, where SQL Server
			// accepts every type the protocol defines.
			if (FixedLen(t.Type) >= 0) t.MaxLen = FixedLen(t.Type);
			else if (t.IsByteLen) t.MaxLen = r.Byte();
			else if (t.IsUShortLen) t.MaxLen = r.U16();
			else if (t.IsLongLen) t.MaxLen = (int)r.U32();
			else if (t.Type is 0x29 or 0x2A or 0x2B) t.Scale = r.Byte();
			else if (t.Type != 0x28) throw new NotSupportedException("TDS type 0x" + t.Type.ToString("X2"));
			if (t.Type is 0x6A or 0x6C) { t.Precision = r.Byte(); t.Scale = r.Byte(); }
			if (t.IsChar) t.Collation = r.Bytes(5);
			return t;
		}

		public void WriteInfo(TdsWriter w)
		{
			w.Byte(Type);
			if (FixedLen(Type) >= 0) return;
			if (IsByteLen) w.Byte(MaxLen);
			else if (IsUShortLen) w.U16(MaxLen);
			else if (IsLongLen) w.U32((uint)MaxLen);
			else if (Type is 0x29 or 0x2A or 0x2B) w.Byte(Scale);
			if (Type is 0x6A or 0x6C) { w.Byte(Precision); w.Byte(Scale); }
			if (IsChar) w.Bytes(Collation);
		}

		public object ReadValue(TdsReader r)
		{
			byte[] b;
			int fixedLen = FixedLen(Type);
			if (fixedLen >= 0) b = r.Bytes(fixedLen);
			else if (IsPlp)
			{
				ulong total = r.U64();
				if (total == ulong.MaxValue) return null;
				var ms = new MemoryStream();
				for (uint n; (n = r.U32()) != 0;) ms.Write(r.Bytes((int)n));
				b = ms.ToArray();
			}
			else if (IsUShortLen) { int n = r.U16(); if (n == 0xFFFF) return null; b = r.Bytes(n); }
			else if (IsLongLen) { uint n = r.U32(); if (n == uint.MaxValue) return null; b = r.Bytes((int)n); }
			else { int n = r.Byte(); if (n == 0) return null; b = r.Bytes(n); }
			return Decode(b);
		}

		object Decode(byte[] b)
		{
			switch (Type)
			{
				case 0x30: case 0x34: case 0x38: case 0x7F: case 0x26:
					return b.Length switch { 1 => b[0], 2 => BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => (object)BitConverter.ToInt64(b) };
				case 0x32: case 0x68: return b[0] != 0;
				case 0x3B: case 0x3E: case 0x6D: return b.Length == 4 ? BitConverter.ToSingle(b) : (object)BitConverter.ToDouble(b);
				case 0x3A: case 0x3D: case 0x6F:
					if (b.Length == 4) return Base1900.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
					return Base1900.AddDays(BitConverter.ToInt32(b, 0)).AddTicks((long)BitConverter.ToUInt32(b, 4) * 100000 / 3);
				case 0x24: return new Guid(b);
				case 0x6A: case 0x6C:
					var mag = new BigInteger(b.AsSpan(1), isUnsigned: true);
					decimal dv = (decimal)mag / (decimal)Math.Pow(10, Scale);
					return b[0] == 1 ? dv : -dv;
				case 0x28: return DateTime.MinValue.AddDays(b[0] | b[1] << 8 | b[2] << 16);
				case 0x2A:
					int tl = b.Length - 3;
					long time = 0;
					for (int i = tl - 1; i >= 0; i--) time = time << 8 | b[i];
					return DateTime.MinValue.AddDays(b[tl] | b[tl + 1] << 8 | b[tl + 2] << 16).AddTicks(time * (long)Math.Pow(10, 7 - Scale));
				case 0xA5: case 0xAD: case 0x22: return b;
				default:
					return IsUnicode ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
			}
		}

		public void WriteValue(TdsWriter w, object v)
		{
			if (v is DBNull) v = null;
			switch (Type)
			{
				case 0x26:
					if (v == null) { w.Byte(0); return; }
					w.Byte(MaxLen);
					long l = Convert.ToInt64(v, CultureInfo.InvariantCulture);
					w.Bytes(BitConverter.GetBytes(l).AsSpan(0, MaxLen).ToArray());
					return;
				case 0x68:
					if (v == null) { w.Byte(0); return; }
					w.Byte(1); w.Byte(Convert.ToBoolean(v is string s ? (object)(s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase)) : v) ? 1 : 0);
					return;
				case 0x6D:
					if (v == null) { w.Byte(0); return; }
					w.Byte(MaxLen);
					double d = Convert.ToDouble(v, CultureInfo.InvariantCulture);
					w.Bytes(MaxLen == 4 ? BitConverter.GetBytes((float)d) : BitConverter.GetBytes(d));
					return;
				case 0x6F:
					if (v == null) { w.Byte(0); return; }
					DateTime dt = v is DateOnly dto ? dto.ToDateTime(TimeOnly.MinValue) : Convert.ToDateTime(v, CultureInfo.InvariantCulture);
					w.Byte(MaxLen);
					if (MaxLen == 4) { w.U16((int)(dt - Base1900).TotalDays); w.U16((int)dt.TimeOfDay.TotalMinutes); return; }
					w.I32((int)Math.Floor((dt - Base1900).TotalDays));
					w.U32((uint)Math.Round(dt.TimeOfDay.Ticks * 3 / 100000.0));
					return;
				case 0x24:
					if (v == null) { w.Byte(0); return; }
					w.Byte(16); w.Bytes((v is Guid g ? g : Guid.Parse(v.ToString())).ToByteArray());
					return;
				case 0x6A: case 0x6C:
					if (v == null) { w.Byte(0); return; }
					decimal dec = Convert.ToDecimal(v, CultureInfo.InvariantCulture);
					var scaled = new BigInteger(Math.Round(Math.Abs(dec) * (decimal)Math.Pow(10, Scale)));
					w.Byte(MaxLen); w.Byte(dec >= 0 ? 1 : 0);
					var mb = new byte[MaxLen - 1];
					scaled.TryWriteBytes(mb, out _, isUnsigned: true);
					w.Bytes(mb);
					return;
			}
			byte[] bytes = v == null ? null : v is byte[] raw ? raw
				: (IsUnicode ? Encoding.Unicode : Encoding.Latin1).GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
			if (IsPlp)
			{
				if (bytes == null) { w.U64(ulong.MaxValue); return; }
				w.U64((ulong)bytes.Length);
				if (bytes.Length > 0) { w.U32((uint)bytes.Length); w.Bytes(bytes); }
				w.U32(0);
			}
			else if (IsUShortLen)
			{
				if (bytes == null) { w.U16(0xFFFF); return; }
				w.U16(bytes.Length); w.Bytes(bytes);
			}
			else
			{
				if (bytes == null) { w.U32(uint.MaxValue); return; }
				w.U32((uint)bytes.Length); w.Bytes(bytes);
			}
		}
	}
}
