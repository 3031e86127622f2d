/*
 * Holds the fixed catalogue of rule actions and the items built from it. The static constructor
 * fills DefaultValues and ActionsValueType, then creates one template CriteriaItem per action in
 * Actions; the id-only CriteriaItem constructors copy text, value type, default value and display
 * order from that template, so Actions must exist before they run. An item's Tag holds a list of
 * SpaceData whose names are folded into Value, and DispalyValue turns Value into the phrase shown
 * in a rule's text.
 */
using System;
using System.Collections;
using LansaRel.Rdf;
using LansaRel.Core;

namespace LansaRel.MSOutlook
{
	public class Criteria
	{
		public enum eCriteriaValueType
		{
			None,
			Words,
			Account,
			Size,
			LansaRel
		}

		public static Hashtable ActionsValueType;		
		public static Hashtable DefaultValues;	

		public static Criteria.CriteriaItem[] Actions;

		static Criteria()
		{
			#region DefaultValues Init...
			DefaultValues = new Hashtable();
			DefaultValues[eCriteriaValueType.LansaRel] = "LansaRel";
			string[] actions = { RC.FolderOption.SendMessage, RC.FolderOption.SendAttachment, RC.FolderOption.DeleteMessage};

			#endregion

			ActionsValueType = new Hashtable();
			ActionsValueType[(int)eActions.SendMessage] = eCriteriaValueType.LansaRel;
			ActionsValueType[(int)eActions.SendAttachment] = eCriteriaValueType.LansaRel;
			ActionsValueType[(int)eActions.Delete] = eCriteriaValueType.None;

			Actions = new Criteria.CriteriaItem[3];
			// The loop reads ActionsValueType keys 0 to 2, so it depends on the three eActions
			// members casting to those values; a missing key yields null and the enum cast throws.
			for(int i = 0; i < 3 ; i++)
			{
				CriteriaItem citem = new CriteriaItem(i, actions[i], (eCriteriaValueType)ActionsValueType[i]);
				citem.DisplayOrder = i;
				Actions[i] = citem;
			}

		}

		public Criteria()
		{
		}

		#region CriteriaItem Class...

		public class CriteriaItem
		{
			public int Id;
			public string Text;
			public eCriteriaValueType ValueType;
			public string Value;
			public string DefaultValue;
			public int DisplayOrder;
			private object tag;

			/// <summary>
			/// The cast to string picks the (int, string) overload over (int, object).
			/// </summary>
			public CriteriaItem(int id):this(id,(string)null)
			{
			
			}

			public CriteriaItem(int id, string value)
			{

				Criteria.CriteriaItem defaultItem = (CriteriaItem)Criteria.Actions[id];
				Id = id;
				Text = defaultItem.Text;
				ValueType = defaultItem.ValueType;
				DefaultValue = defaultItem.DefaultValue;
				Value = value;
				DisplayOrder = defaultItem.DisplayOrder;
				Tag = null;
			}

			public CriteriaItem(int id, object tag)
			{
				Criteria.CriteriaItem defaultItem = (CriteriaItem)Criteria.Actions[id];
				Id = id;
				Text = defaultItem.Text;
				ValueType = defaultItem.ValueType;
				DefaultValue = defaultItem.DefaultValue;
				DisplayOrder = defaultItem.DisplayOrder;
				Tag = tag;
			}

			/// <summary>
			/// Builds a template; a value type with no DefaultValues entry gets a null
			/// DefaultValue.
			/// </summary>
			public CriteriaItem(int id, string text, eCriteriaValueType valueType)
			{
				Id = id;
				Text = text;
				ValueType = valueType;
				DefaultValue = (string)Criteria.DefaultValues[valueType];
				Tag = null;
			}

			public override string ToString()
			{
				// Text is a format string whose {0} is filled with DefaultValue.
				return string.Format(Text, DefaultValue);
			}

			public object Tag 
			{
				get
				{
					return tag;
				}
				set
				{
					tag = value;
					if(value == null)
					{
						this.Value = (string)(tag = null);
						return;
					}
					tag = value;
					Value = "";
					// Value becomes the space names joined by newlines: spaces A and B give
					// "\nA\nB", trimmed to "A\nB".
					foreach(SpaceData space in (ArrayList)tag)
					{
						Value += '\n' + space.Name;
					}
					Value = this.Value.Trim('\n');
				}
			}

			public string DispalyValue
			{
				get
				{
					// An empty Value shows DefaultValue. For Size, the first line is the minimum
					// and the second the maximum, with 0 meaning unset: "10\n50" gives "at least
					// 10 and at most 50 kilobyte", "0\n50" gives "at most 50 kilobyte". Other
					// types quote words only when there are several, so "A\nB" gives 'A' and 'B'.
					string s = DefaultValue;
					if(Value != null && Value != "")
					{
						string[] words = Value.Split('\n');
						if(ValueType == eCriteriaValueType.Size)
						{
							string minKB = words[0].Trim();
							string maxKB = (words.Length > 1 ? words[1].Trim() : "0");
							if(minKB != "0" || maxKB != "0")
							{
								s = "";
								if(minKB != "0")
									s = "at least " + minKB;
								if(maxKB != "0")
								{
									if(s != "")
										s += " and ";
									s += "at most " + maxKB;
								}
								s += " kilobyte";
							}
						}
						else
						{
							string wrap = (words.Length > 1 ? "\'" : "");
							s = wrap +  words[0] + wrap;
							for(int i= 1; i< words.Length ; i++)
							{
								s += " and " + wrap + words[i] + wrap;
							}
						}
					}
					// Checked after the other cases, so a Value equal to the machine name shows
					// the document space name instead.
					if(Value == System.Environment.MachineName)
					{
						s = RC.MainLayout.DocumentSpace;
					}
					return s;
				}
			}
		}

		#endregion
	}
}
