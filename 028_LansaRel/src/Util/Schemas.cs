/*
 * Moves schemas between a peer and a folder of XML files. Source schemas come from a peer or from
 * files named "Schema.*.xml", and Select copies matching ones by ID into the selected list.
 * FillToPeer and FillToPath write each selected schema and raise OnSchemaExported with a running
 * count. A failure on one schema is logged or ignored and the loop goes on with the next.
 */
using System;
using System.Data;
using System.Text;
using System.IO;
using System.Collections;

using LansaRel.Core;
using File = System.IO.File;

namespace LansaRel.Util
{
	public class Schemas
	{
        #region Private Members
        /// <summary>
        /// Progress index passed to OnSchemaExported, incremented once per selected schema by
        /// FillToPeer and FillToPath; it is not reset between calls.
        /// </summary>
        int i;
		#endregion

        #region Public Events
        public event SchemaExported OnSchemaExported;
		#endregion

		#region Properties
		

		private ArrayList sourceSchemas;
		public ArrayList SourceSchemas
		{
			get
			{
				if (sourceSchemas == null)
					sourceSchemas = new ArrayList();
				return sourceSchemas;
			}
		}

		private ArrayList selectedSchemas;
		public ArrayList SelectedSchemas
		{
			get
			{
				if (selectedSchemas == null)
					selectedSchemas = new ArrayList();
				return selectedSchemas;
			}
		}
		#endregion

		#region Code
		#region Source
		internal void FillFromPeer(Peer srcPeer)
		{
			try
			{
				SourceSchemas.AddRange(srcPeer.Schemas.Enum().GetArrayList());
			}
			catch
			{
			}
		}
		internal void FillFromPath(string srcPath)
		{
			// CreateDirectory also returns the folder when it already exists, so a missing source
			// folder is created empty and yields no schemas.
			DirectoryInfo srcFolder = Directory.CreateDirectory(srcPath);
			foreach (FileInfo srcFile in srcFolder.GetFiles(string.Format("{0}.*.{1}", RC.Const.Format.Schema, RC.Const.Format.Ext)))
				try
				{
					SourceSchemas.Add(new Core.Schema(srcFile.OpenText().ReadToEnd()));
				}
				catch
				{
				}
		}
		#endregion
		#region Destination
		internal void FillToPeer(Peer destPeer)
		{
			foreach (Schema srcSchema in this.SelectedSchemas)
				try
				{
                    // The bool returned by the handler is ignored.
                    if (OnSchemaExported != null)
                        OnSchemaExported(this, new ImportExportEventArgs(srcSchema.Label, i++, this.SelectedSchemas.Count));

					// A schema already present at the destination is skipped rather than added
					// again.
					if (!destPeer.Schemas.Enum().Contains(srcSchema))
						destPeer.Schemas.Add(srcSchema);
				}
				catch(Exception ex)
				{
					Util.RC.Log(ex);
				}
		}
		internal void FillToPath(string destPath)
		{
			DirectoryInfo destFolder = Directory.CreateDirectory(destPath);
			foreach (Schema srcSchema in this.SelectedSchemas)
				try
				{
                    if (OnSchemaExported != null)
                        OnSchemaExported(this, new ImportExportEventArgs(srcSchema.Label, i++, this.SelectedSchemas.Count));
					// Each schema goes to destPath\Schema.{ID}.xml, overwriting any earlier file
					// with that name.
					FileStream destFile = File.Create(string.Format(@"{0}\{1}.{2}.{3}", destFolder.FullName, RC.Const.Format.Schema, srcSchema.ID, RC.Const.Format.Ext));
					// The byte count is the string length, which matches the ASCII bytes because
					// ASCII encodes one byte per character; non-ASCII characters become '?'.
					destFile.Write(System.Text.Encoding.ASCII.GetBytes(srcSchema.GetSchemaXml()), 0, srcSchema.GetSchemaXml().Length);
					destFile.Close();
				}
				catch (Exception ex)
				{
					Util.RC.Log(ex);
				}
		}
		#endregion

		/// <summary>
		/// Checks only the first source schema with this ID; returns false when no source schema
		/// has it or it is not selected.
		/// </summary>
		internal bool SelectedSchemasContains(string schemaID)
		{
			foreach (Core.Schema srcSchema in this.SourceSchemas)
				try
				{
					if (srcSchema.ID == schemaID)
						return this.SelectedSchemas.Contains(srcSchema);
				}
				catch
				{
				}
			return false;
		}

		/// <summary>
		/// Returns true whenever the ID is found among the source schemas, even if it was already
		/// selected; a schema is added to the selection at most once.
		/// </summary>
		public bool Select(string schemaID)
		{
			foreach (Core.Schema srcSchema in this.SourceSchemas)
				try
				{
					if (srcSchema.ID == schemaID)
					{
						if (!this.SelectedSchemas.Contains(srcSchema))
							this.SelectedSchemas.Add(srcSchema);
						return true;
					}
				}
				catch
				{
				}
			return false;
		}
		#endregion
        #region Delegates
        public delegate bool SchemaExported (object sender, ImportExportEventArgs e);
		#endregion
	}
}
