// Stand-in for Microsoft SQL Server: one client connection. PRELOGIN, LOGIN7, SQL batches, RPC calls
// (sp_executesql and stored procedures with output parameters) and transaction manager requests,
// each run on its own PostgreSQL connection.
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn
{
	class Session
	{
		readonly TcpClient client;
		readonly string pgBase;
		NetworkStream ns;
		NpgsqlConnection pg;
		NpgsqlTransaction tx;
		long txId;
		int packetSize = 4096;
		static long lastTxId;

		public Session(TcpClient client, string pgBase) { this.client = client; this.pgBase = pgBase; }

		public void Run()
		{
			try
			{
				ns = client.GetStream();
				while (true)
				{
					byte[] data = ReadMessage(out int type, out int status);
					if (data == null) break;
					// A pooled connection handed out again starts without the old transaction.
					if ((status & 0x08) != 0 && tx != null) { tx.Rollback(); tx = null; }
					var w = new TdsWriter();
					switch (type)
					{
						case 0x12: PreLogin(w); break;
						case 0x10: Login(data, w); break;
						case 0x01: Batch(data, w); break;
						case 0x03: Rpc(data, w); break;
						case 0x0E: TransactionManager(data, w); break;
						case 0x06: w.Done(0xFD, TdsWriter.Attn, 0, 0); break;
						default: continue;
					}
					Send(w.ToArray());
				}
			}
			catch (IOException) { }
			catch (Exception e) { Console.Error.WriteLine(e); }
			finally
			{
				tx?.Dispose();
				pg?.Dispose();
				client.Close();
			}
		}

		byte[] ReadMessage(out int type, out int status)
		{
			var ms = new MemoryStream();
			type = status = 0;
			var header = new byte[8];
			bool first = true;
			while (true)
			{
				if (!ReadFull(header)) return null;
				if (first) { type = header[0]; status = header[1]; first = false; }
				var body = new byte[(header[2] << 8 | header[3]) - 8];
				if (!ReadFull(body)) return null;
				ms.Write(body);
				if ((header[1] & 0x01) != 0) return ms.ToArray();
			}
		}

		bool ReadFull(byte[] b)
		{
			for (int n = 0, r; n < b.Length; n += r)
				if ((r = ns.Read(b, n, b.Length - n)) == 0) return false;
			return true;
		}

		void Send(byte[] payload)
		{
			int chunk = packetSize - 8, id = 1;
			for (int off = 0; off < payload.Length || off == 0; off += chunk)
			{
				int n = Math.Min(chunk, payload.Length - off);
				bool last = off + n >= payload.Length;
				var p = new byte[n + 8];
				p[0] = 0x04; p[1] = (byte)(last ? 1 : 0);
				p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8);
				p[6] = (byte)id++;
				Array.Copy(payload, off, p, 8, n);
				ns.Write(p);
				if (last) break;
			}
		}

		void PreLogin(TdsWriter w)
		{
			// VERSION, ENCRYPTION (not supported), INSTOPT, MARS
			byte[][] opts = { new byte[] { 11, 0, 0x0C, 0x38, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
			byte[] ids = { 0, 1, 2, 4 };
			int off = opts.Length * 5 + 1;
			for (int i = 0; i < opts.Length; i++)
			{
				w.Byte(ids[i]); w.Byte(off >> 8); w.Byte(off); w.Byte(0); w.Byte(opts[i].Length);
				off += opts[i].Length;
			}
			w.Byte(0xFF);
			foreach (var o in opts) w.Bytes(o);
		}

		void Login(byte[] d, TdsWriter w)
		{
			int size = BitConverter.ToInt32(d, 8);
			if (size >= 512 && size <= 32767) packetSize = size;
			string db = Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, 68), BitConverter.ToUInt16(d, 70) * 2);
			if (db == "") db = "master";
			string user = Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, 40), BitConverter.ToUInt16(d, 42) * 2);
			// The password's bytes come with their nibbles swapped and XORed with 0xA5.
			byte[] pw = d.Skip(BitConverter.ToUInt16(d, 44)).Take(BitConverter.ToUInt16(d, 46) * 2).Select(b => (byte)((b ^ 0xA5) << 4 | (b ^ 0xA5) >> 4)).ToArray();
			// The login is a PostgreSQL role of the same name and password (start.sh makes "sa").
			var cs = new NpgsqlConnectionStringBuilder(pgBase) { Pooling = false, Username = user, Password = Encoding.Unicode.GetString(pw) };
			if (!db.Equals("master", StringComparison.OrdinalIgnoreCase)) cs.Database = db.ToLowerInvariant();
			try
			{
				pg = new NpgsqlConnection(cs.ConnectionString);
				pg.Open();
			}
			catch (PostgresException e) when (e.SqlState.StartsWith("28"))
			{
				w.Error(18456, 14, "Login failed for user '" + user + "'.");
				w.Done(0xFD, TdsWriter.Err, 0, 0);
				return;
			}
			catch (Exception e)
			{
				w.Error(4060, 11, "Cannot open database \"" + db + "\" requested by the login. The login failed. " + e.Message);
				w.Error(18456, 14, "Login failed for user '" + user + "'.");
				w.Done(0xFD, TdsWriter.Err, 0, 0);
				return;
			}
			w.EnvChange(1, db, "master");
			w.EnvChange(7, TdsType.DefaultCollation, Array.Empty<byte>());
			w.EnvChange(2, "us_english", "");
			w.EnvChange(4, packetSize.ToString(), "4096");
			w.Token(0xAD, t =>
			{
				t.Byte(1); t.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
				t.BVarChar("Microsoft SQL Server"); t.Bytes(new byte[] { 11, 0, 0x0C, 0x38 });
			});
			w.Done(0xFD, 0, 0, 0);
		}

		void Batch(byte[] d, TdsWriter w)
		{
			var r = new TdsReader(d, 0);
			r.SkipAllHeaders();
			string sql = Encoding.Unicode.GetString(d, r.Pos, d.Length - r.Pos);
			int status = Execute(Translate.Sql(sql, null), null, w, 0xFD, out long count);
			w.Done(0xFD, status | (count >= 0 ? TdsWriter.Count : 0), 0, count);
		}

		class Param { public string Name; public bool Output; public TdsType Type; public object Value; }

		void Rpc(byte[] d, TdsWriter w)
		{
			var r = new TdsReader(d, 0);
			r.SkipAllHeaders();
			while (!r.End)
			{
				int nameLen = r.U16();
				string proc = nameLen == 0xFFFF ? "#" + r.U16() : r.Chars(nameLen);
				r.U16(); // option flags
				var ps = new List<Param>();
				while (!r.End && r.Peek() != 0x80 && r.Peek() != 0xFF && r.Peek() != 0xFE)
				{
					var p = new Param { Name = r.Chars(r.Byte()) };
					byte flags = r.Byte();
					p.Output = (flags & 0x01) != 0;
					p.Type = TdsType.ReadInfo(r);
					p.Value = p.Type.ReadValue(r);
					ps.Add(p);
				}
				CallProc(proc, ps, w, r.End);
				if (!r.End) r.Byte();
			}
		}

		void CallProc(string proc, List<Param> ps, TdsWriter w, bool last)
		{
			int status;
			var outputs = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			// Of the procedure-ID shortcuts only 10 (sp_executesql) is handled; any other ID
			// becomes a function name such as "#13" and fails, whereas SQL Server runs its
			// built-in procedures such as sp_prepexec.
			if (proc == "#10" || proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
			{
				// sp_executesql: @stmt, @params, then the values named in @params.
				var values = ps.Skip(2).ToList();
				string sql = Translate.Sql((string)ps[0].Value, values.Select(p => p.Name).ToList());
				status = Execute(sql, values.Select(p => p.Value).ToList(), w, 0xFF, out long count);
				if (count >= 0) w.Done(0xFF, TdsWriter.More | TdsWriter.Count, 0, count);
			}
			else
			{
				// A stored procedure is a PostgreSQL function of the same name, called with named
				// arguments; its OUT/INOUT columns give the output parameters back.
				string name = proc.Replace("[", "").Replace("]", "");
				if (name.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase)) name = name.Substring(4);
				string args = string.Join(", ", ps.Select((p, i) => p.Name.TrimStart('@') + " => $" + (i + 1)));
				string sql = "SELECT * FROM " + name + "(" + args + ")";
				status = Execute(sql, ps.Select(p => p.Value).ToList(), w, 0xFF, out _, ps.Any(p => p.Output) ? outputs : null);
			}
			w.Byte(0x79); w.I32(0);
			for (int i = 0; i < ps.Count; i++)
			{
				Param p = ps[i];
				if (!p.Output) continue;
				w.Byte(0xAC); w.U16(i); w.BVarChar(p.Name); w.Byte(1); w.U32(0); w.U16(1);
				p.Type.WriteInfo(w);
				p.Type.WriteValue(w, outputs.TryGetValue(p.Name.TrimStart('@'), out object v) ? v : p.Value);
			}
			w.Done(0xFE, status | (last ? 0 : TdsWriter.More), 0, 0);
		}

		// Runs one statement text; result sets go to the client, or into outputs when given.
		// Returns 0, or the DONE error status after an ERROR token.
		int Execute(string sql, List<object> values, TdsWriter w, int doneToken, out long count, Dictionary<string, object> outputs = null)
		{
			count = -1;
			if (pg == null) { w.Error(18456, 14, "Login failed."); return TdsWriter.Err; }
			// Inside a transaction a failed statement is undone alone, and the transaction goes on.
			bool savepoint = tx != null;
			try
			{
				if (savepoint) new NpgsqlCommand("SAVEPOINT tds_statement", pg, tx).ExecuteNonQuery();
				using (var cmd = new NpgsqlCommand(sql, pg, tx))
				{
					if (values != null)
						foreach (object v in values)
							cmd.Parameters.Add(ToPg(v));
					using var r = cmd.ExecuteReader();
					do
					{
						if (r.FieldCount == 0 || (r.FieldCount == 1 && r.GetDataTypeName(0) == "void")) continue;
						if (outputs != null)
						{
							if (r.Read())
								for (int i = 0; i < r.FieldCount; i++) outputs[r.GetName(i)] = r.GetValue(i);
							while (r.Read()) { }
							continue;
						}
						SendRows(r, w, doneToken);
					} while (r.NextResult());
					r.Close();
					count = r.RecordsAffected;
				}
				if (savepoint) new NpgsqlCommand("RELEASE SAVEPOINT tds_statement", pg, tx).ExecuteNonQuery();
				return 0;
			}
			catch (Exception e) when (e is NpgsqlException || e is InvalidOperationException || e is InvalidCastException)
			{
				if (savepoint) try { new NpgsqlCommand("ROLLBACK TO SAVEPOINT tds_statement", pg, tx).ExecuteNonQuery(); } catch (NpgsqlException) { }
				// Only a missing table gets a SQL Server number (208, invalid object name); every
				// other PostgreSQL error is sent as 50000, unlike SQL Server, which gives each
				// error its own number.
				w.Error(e is PostgresException pe && pe.SqlState == "42P01" ? 208 : 50000, 16, e.Message);
				return TdsWriter.Err;
			}
		}

		static NpgsqlParameter ToPg(object v)
		{
			// Values go as untyped literals, so PostgreSQL converts them to the column or argument
			// type the way SQL Server converts its parameters.
			if (v == null) return new NpgsqlParameter { Value = DBNull.Value, NpgsqlDbType = NpgsqlDbType.Unknown };
			if (v is byte[]) return new NpgsqlParameter { Value = v };
			string s = v switch
			{
				bool b => b ? "1" : "0",
				DateTime dt => dt.ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture),
				_ => Convert.ToString(v, CultureInfo.InvariantCulture)
			};
			return new NpgsqlParameter { Value = s, NpgsqlDbType = NpgsqlDbType.Unknown };
		}

		void SendRows(NpgsqlDataReader r, TdsWriter w, int doneToken)
		{
			var types = new TdsType[r.FieldCount];
			w.Byte(0x81); w.U16(r.FieldCount);
			for (int i = 0; i < r.FieldCount; i++)
			{
				Type clr;
				try { clr = r.GetFieldType(i); } catch (Exception) { clr = typeof(string); }
				types[i] = TdsType.ForClr(clr);
				w.U32(0); w.U16(0x0001);
				types[i].WriteInfo(w);
				w.BVarChar(r.GetName(i));
			}
			long rows = 0;
			while (r.Read())
			{
				w.Byte(0xD1);
				for (int i = 0; i < types.Length; i++)
				{
					object v;
					try { v = r.GetValue(i); } catch (Exception) { v = r.GetFieldValue<string>(i); }
					types[i].WriteValue(w, v);
				}
				rows++;
			}
			w.Done(doneToken, TdsWriter.More | TdsWriter.Count, 0xC1, rows);
		}

		void TransactionManager(byte[] d, TdsWriter w)
		{
			var r = new TdsReader(d, 0);
			r.SkipAllHeaders();
			int request = r.U16();
			byte[] id = BitConverter.GetBytes(txId);
			try
			{
				// Only begin, commit and rollback act; any other request, such as a save, still
				// gets a plain DONE, and a commit never begins a new transaction, unlike SQL
				// Server, which handles both.
				switch (request)
				{
					case 5: // begin
						if (pg == null) throw new InvalidOperationException("Login failed.");
						tx = pg.BeginTransaction();
						txId = Interlocked.Increment(ref lastTxId);
						w.EnvChange(8, BitConverter.GetBytes(txId), Array.Empty<byte>());
						break;
					case 7: // commit
						tx?.Commit(); tx = null;
						w.EnvChange(9, Array.Empty<byte>(), id);
						break;
					case 8: // rollback
						tx?.Rollback(); tx = null;
						w.EnvChange(10, Array.Empty<byte>(), id);
						break;
				}
				w.Done(0xFD, 0, 0, 0);
			}
			catch (Exception e) when (e is NpgsqlException || e is InvalidOperationException)
			{
				w.Error(3902, 16, e.Message);
				w.Done(0xFD, TdsWriter.Err, 0, 0);
			}
		}
	}
}
