/*
 * Supplies the user-facing text of the registration feature, read from an XML file in the
 * configuration folder, with built-in English defaults. The static constructor loads the file once
 * and stores the `Messages` and `RegisterDialog` sections of its `Root` element in two shared
 * fields. Every property in the nested classes reads one child element from its section and falls
 * back to a hard-coded string when that element cannot be read.
 */
using System;
using System.Xml;
using LansaRel.Core;


namespace LansaRel.Register
{
	public class RC
	{
		/// <summary>
		/// The nested getters read this class's private static fields, which triggers this
		/// constructor first, so loading is attempted before any string is served.
		/// </summary>
		static RC() => Initialize();

		/// <summary>
		/// Public, so it can be called again to reload; if `Load` throws, both fields keep their
		/// earlier values.
		/// </summary>
		public static void Initialize()
		{
			try
			{
				XmlDocument d = new XmlDocument();
				// The config path and file name are joined directly, so `Config` must already end
				// with a path separator.
				d.Load(LansaRel.Core.Environment.Path.Config + "LansaRel.Register.xml");
				// A missing `Root` element gives null here, so the next line throws, the catch
				// swallows it, and both fields keep their earlier values.
				XmlNode r = d["Root"];
				messages = r["Messages"];
				registerDialog = r["RegisterDialog"];
			}
			catch {}			
		}

		/// <summary>
		/// Both stay null until a load succeeds; a null section makes each getter for it return its
		/// default.
		/// </summary>
		private static XmlNode messages, registerDialog;

		public class Messages
		{
			public static string AnotherInstanceRunning
			{
				get
				{
					try
					{
						// A null section or missing element yields null, so `InnerText` throws and
						// the catch returns the default; each property below follows this pattern.
						return messages["AnotherInstanceRunning"].InnerText;
					}
					catch
					{
						return "Another instance is already running.";
					}
				}
			}

			public static string Thanks
			{
				get
				{
					try
					{
						return messages["Thanks"].InnerText;
					}
					catch
					{
						return "Thank you for registering LansaRel.";
					}
				}
			}

			public static string ExpiryDate
			{
				get
				{
					try
					{
						return messages["ExpiryDate"].InnerText;
					}
					catch
					{
						// The `{0}` format item is kept in the fallback, so an XML override should
						// contain one too.
						return "You are registered to use LansaRel until {0}.";
					}
				}
			}

			public static string InvalidKey
			{
				get
				{
					try
					{
						return messages["InvalidKey"].InnerText;
					}
					catch
					{
						return "The Product Key you have entered is invalid.\n\rPlease check your Product Key and try again.";
					}
				}
			}

			public static string MustbeAdmin
			{
				get
				{
					try
					{
						return messages["MustbeAdmin"].InnerText;
					}
					catch
					{
						return "You need to be logged on as an administrator or a member of the built-in Windows' administrators group.\r\nIf you do not have administrative privileges for your computer, please contact your system administrator.";
					}
				}
			}

			public static string CorporatePrevent
			{
				get
				{
					try
					{
						return messages["CorporatePrevent"].InnerText;
					}
					catch
					{
						return "Registering Corporate edition is not allowed manually.";
					}
				}
			}

			public static string UnableToRegister
			{
				get
				{
					try
					{
						return messages["UnableToRegister"].InnerText;
					}
					catch
					{
						return "LansaRel was unable to register.";
					}
				}
			}
		}

		internal class RegisterDialog
		{
			public static string Title
			{
				get
				{
					try
					{
						// Reads the `RegisterDialog` section with the same null-to-default
						// fallback as `Messages`.
						return registerDialog["Title"].InnerText;
					}
					catch
					{
						return "LansaRel Registration";
					}
				}
			}

			public static string Welcome
			{
				get
				{
					try
					{
						return registerDialog["Welcome"].InnerText;
					}
					catch
					{
						return "Weclome to LansaRel Registration";
					}
				}
			}

			public static string Description
			{
				get
				{
					try
					{
						return registerDialog["Description"].InnerText;
					}
					catch
					{
						return "If you have purchased LansaRel enter the 30 digit Product Key.";
					}
				}
			}

			public static string DescriptionEnt
			{
				get
				{
					try
					{
						return registerDialog["DescriptionEnt"].InnerText;
					}
					catch
					{
						return "If you have purchased LansaRel enter Product Key.";
					}
				}
			}

			public static string LicenseNumberRadio
			{
				get
				{
					try
					{
						return registerDialog["LicenseNumberRadio"].InnerText;
					}
					catch
					{
						return "Specify product &key";
					}
				}
			}

			public static string CorporateRadio
			{
				get
				{
					try
					{
						return registerDialog["CorporateRadio"].InnerText;
					}
					catch
					{
						return "&Managed by LansaRel enterprise server";
					}
				}
			}

			public static string Purchase
			{
				get
				{
					try
					{
						return registerDialog["Purchase"].InnerText;
					}
					catch
					{
						return "Please visit www.software-vendor.example to purchase LansaRel.";
					}
				}
			}

			public static string PurchaseExpire
			{
				get
				{
					try
					{
						return registerDialog["PurchaseExpire"].InnerText;
					}
					catch
					{
						return "Please visit www.software-vendor.example to purchase LansaRel when your period expires.";
					}
				}
			}

			public static string RenewLicense
			{
				get
				{
					try
					{
						return registerDialog["RenewLicense"].InnerText;
					}
					catch
					{
						return "Please visit www.software-vendor.example when you need to renew your license.";
					}
				}
			}
		}
	}
}
