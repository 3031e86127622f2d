using System.Collections;

namespace LansaRel.Controls
{
	/// <summary>
	/// The wizard's steps by name. A name with no step reads as null.
	/// </summary>
	public class WizardStepDictionary : DictionaryBase
	{
		public BaseStep this[string name]
		{
			get { return (BaseStep)Dictionary[name]; }
			set { Dictionary[name] = value; }
		}

		public void Remove(string name)
		{
			Dictionary.Remove(name);
		}

		/// <summary>
		/// This hides the base GetEnumerator. The returned enumerator has only MoveNext and the
		/// BaseStep Value, so callers loop on MoveNext directly.
		/// </summary>
		public new WizardStepDictionaryEnumerator GetEnumerator()
		{
			return new WizardStepDictionaryEnumerator(Dictionary.GetEnumerator());
		}

		public class WizardStepDictionaryEnumerator
		{
			private IDictionaryEnumerator inner;

			internal WizardStepDictionaryEnumerator(IDictionaryEnumerator inner)
			{
				this.inner = inner;
			}

			public bool MoveNext()
			{
				return inner.MoveNext();
			}

			public BaseStep Value
			{
				get { return (BaseStep)inner.Value; }
			}
		}
	}
}
