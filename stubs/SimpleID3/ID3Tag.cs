// Stand-in for the SimpleID3 library's ID3Tag (MPEG audio header and ID3 tag of an MP3 file), with the
// members that the MP3 driver reads and sets. The work is handed on to TagLibSharp.
using System;
using TagLib;
using TagLib.Mpeg;

namespace SimpleID3
{
	public class ID3Tag
	{
		private TagLib.File file;
		private TagLib.Id3v2.Tag id3v2;
		private AudioHeader header;
		private byte[] raw;

		// Any file loads; the flags tell whether an MPEG header or ID3 tags were found.
		public ID3Tag(string path)
		{
			file = TagLib.File.Create(path, "taglib/mp3", ReadStyle.None);
			id3v2 = (TagLib.Id3v2.Tag)file.GetTag(TagTypes.Id3v2, true);
			for (long pos = file.Find(new ByteVector((byte)0xFF), file.InvariantStartPosition); pos >= 0 && pos < file.InvariantEndPosition; pos = file.Find(new ByteVector((byte)0xFF), pos + 1))
			{
				if (AudioHeader.Find(out header, file, pos, 4))
				{
					file.Seek(pos);
					raw = file.ReadBlock(4).Data;
					header.SetStreamLength(file.InvariantEndPosition - pos);
					break;
				}
			}
		}

		public bool HasHeaderInfo { get { return raw != null; } }
		public bool HasTagV1 { get { return (file.TagTypesOnDisk & TagTypes.Id3v1) != 0; } }
		public bool HasTagV2 { get { return (file.TagTypesOnDisk & TagTypes.Id3v2) != 0; } }
		public bool HasTag { get { return HasTagV1 || HasTagV2; } }
		public bool HasChanged { get; private set; }

		public int Bitrate { get { return header.AudioBitrate; } }
		public string IsVBR { get { return (header.XingHeader.Present || header.VBRIHeader.Present).ToString(); } }
		public int Duration { get { return (int)header.Duration.TotalSeconds; } }
		public string IsStereo { get { return (header.ChannelMode != TagLib.Mpeg.ChannelMode.SingleChannel).ToString(); } }
		public string ChannelMode { get { return header.ChannelMode.ToString(); } }
		public string IsCopyRighted { get { return header.IsCopyrighted.ToString(); } }
		public string Crc { get { return header.IsProtected.ToString(); } }
		public string Emphasis { get { return (raw[3] & 3).ToString(); } }
		public int Frames { get { return header.XingHeader.Present ? (int)header.XingHeader.TotalFrames : (int)((file.InvariantEndPosition - file.InvariantStartPosition) / header.AudioFrameLength); } }
		public int FrameSize { get { return header.AudioFrameLength; } }
		public int Frequency { get { return header.AudioSampleRate; } }
		public int Layer { get { return header.AudioLayer; } }
		public int ModeExt { get { return (raw[3] >> 4) & 3; } }
		public string Original { get { return header.IsOriginal.ToString(); } }
		public string PrivateBit { get { return (raw[2] & 1).ToString(); } }
		public TagLib.Mpeg.Version Version { get { return header.Version; } }

		public string Album { get { return file.Tag.Album; } set { file.Tag.Album = value; HasChanged = true; } }
		public string Artist { get { return file.Tag.FirstPerformer; } set { file.Tag.Performers = new string[] { value }; HasChanged = true; } }
		public string Comment { get { return file.Tag.Comment; } set { file.Tag.Comment = value; HasChanged = true; } }
		public string Composer { get { return file.Tag.FirstComposer; } set { file.Tag.Composers = new string[] { value }; HasChanged = true; } }
		public string Copyright { get { return file.Tag.Copyright; } set { file.Tag.Copyright = value; HasChanged = true; } }
		public string EncodedBy { get { return id3v2.GetTextAsString("TENC"); } set { id3v2.SetTextFrame("TENC", value); HasChanged = true; } }
		public string Genre { get { return file.Tag.FirstGenre; } set { file.Tag.Genres = new string[] { value }; HasChanged = true; } }
		public string OriginalArtist { get { return id3v2.GetTextAsString("TOPE"); } set { id3v2.SetTextFrame("TOPE", value); HasChanged = true; } }
		public string Title { get { return file.Tag.Title; } set { file.Tag.Title = value; HasChanged = true; } }
		public string Track { get { return file.Tag.Track == 0 ? null : file.Tag.Track.ToString(); } set { file.Tag.Track = uint.Parse(value); HasChanged = true; } }
		// The first user URL frame (WXXX) of the ID3v2 tag.
		public string UserURL
		{
			get { foreach (TagLib.Id3v2.UserUrlLinkFrame frame in id3v2.GetFrames<TagLib.Id3v2.UserUrlLinkFrame>()) return string.Join(";", frame.Text); return null; }
			set
			{
				TagLib.Id3v2.UserUrlLinkFrame first = null;
				foreach (TagLib.Id3v2.UserUrlLinkFrame frame in id3v2.GetFrames<TagLib.Id3v2.UserUrlLinkFrame>()) { first = frame; break; }
				(first ?? TagLib.Id3v2.UserUrlLinkFrame.Get(id3v2, "URL", true)).Text = new string[] { value };
				HasChanged = true;
			}
		}
		public string Year { get { return file.Tag.Year == 0 ? null : file.Tag.Year.ToString(); } set { file.Tag.Year = uint.Parse(value); HasChanged = true; } }
		public string Lyrics { get { return file.Tag.Lyrics; } set { file.Tag.Lyrics = value; HasChanged = true; } }

		public void Save()
		{
			file.Save();
			HasChanged = false;
		}
	}
}
