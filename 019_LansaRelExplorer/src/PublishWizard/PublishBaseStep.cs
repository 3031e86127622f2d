/*
 * Base for publish wizard steps that exposes the wizard as its concrete Wizard type and gives
 * steps that wizard's publishList, or null without a wizard.
 */
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Security.Cryptography;

using LansaRel.Controls;
using LansaRel.Controls.SuperList;
using LansaRel.Core;
using LansaRel.Win32;
using LansaRel.Win32.Shell;
using LansaRel.Explorer;
using LansaRel.Events;
using LansaRel.Util;

namespace LansaRel.Explorer.PublishWizard
{
	public class PublishBaseStep : LansaRel.Controls.BaseStep
    {
		Wizard wizard;
		/// <summary>
		/// The getter caches the cast of the base wizard once it is non-null, and the setter
		/// updates both references.
		/// </summary>
		public new Wizard Wizard
		{
			get
			{
				if(wizard == null)
					wizard = (Wizard)base.Wizard;
				return wizard;
			}
			set
			{
				base.Wizard = wizard = value;
			}
		}

		protected PublishList PublishList
		{
			get
			{
				if(Wizard != null)
					return Wizard.publishList;
				return null;
			}
		}
	}
}
