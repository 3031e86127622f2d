/*
 * Shows an exception to the user in an error box, built from an optional format message plus a
 * name taken from the exception's type. Every Show overload ends up in the four-argument one.
 * Messages equal to "OperationCanceled" stand for a cancellation and show nothing.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using LansaRel.Controls;
using LansaRel.Core;

namespace LansaRel.Explorer
{
	public class ExceptionEx : Exception
	{
		public string Name;
		internal ExceptionEx( string name, string msg) : base( msg)
		{
			// Trailing carriage returns are trimmed from the name before it is placed into
			// messages.
			Name = name.TrimEnd( new char[] { '\r'});
		}
	}

	/// <summary>
	/// Exception messages that stand for a condition rather than an error.
	/// </summary>
	public class eMessage
	{
		public const string OperationCanceled = "OperationCanceled";
	}

	public class ExceptionWrapper
	{
		public ExceptionWrapper()
		{
		}

		public static void Show( Exception exp)
		{
			Show( exp, null, null, null);
		}

		public static void Show( Exception exp, ProgressDialog prgs, string msg)
		{
			Show( exp, prgs, msg, null);
		}

		public static void Show( Exception exp, ProgressDialog prgs, string msg, string name)
		{
			string info = null;
			if( exp.Message == "OperationCanceled")
			{
				return;
			}
			try
			{
				// The exception is rethrown only to dispatch on its type, which overrides name
				// (and msg for connection failures).
				throw exp;
			}
			catch( DocumentException docE)
			{
				name = docE.Document.Name;
			}
			catch( ExceptionEx exx)
			{
				name = exx.Name;
			}
			catch( ConnectionFailedException conf)
			{
				msg = RC.Exceptions.GetPeer;
				name = conf.PeerName;
			}
			catch(Exception)
			{
			}

			if( info == null)
			{

				if( msg != null)
				{
					// msg is a format string whose {0} receives the quoted name, or the
					// multiple-documents postfix when the name is empty or "~~~".
					if( name == null || name == "" || name == "~~~")
					{
						info = string.Format( msg, RC.Messages.MultipleDocumentsConfirmPostfix);
					}
					else
					{
						info = string.Format( msg, "'" + name + "'");
					}
				}
				if( exp.Message != "")
				{
					if( info != null && info != "" )
					{
						info += "\r\n\n";
					}

					if ( exp is System.ComponentModel.Win32Exception)
					{
						// %1 placeholders in Win32 messages are filled with the name.
						info += exp.Message.Replace("%1", name);
					}
					else
						info += exp.Message;
				}
			}


			// With a progress dialog, the box is shown through that dialog instead of directly.
			if( prgs == null)
			{
				MessageBox2.Show( info, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else
			{
				prgs.MessageBox( info, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}


	}
}
