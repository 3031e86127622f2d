/*
 * Declares delegate shapes for cancellable changing, changed and predefined-value requests, plus
 * ACO, whose power-of-two values can be combined with bitwise OR.
 */
namespace LansaRel.Controls {
	using System;
	using System.ComponentModel;

	public delegate void ChangingEventHandler(object sender, CancelEventArgs e);
	public delegate void ChangedEventHandler(object sender, EventArgs e);
	public delegate void PreDefinedValuesRequired(object sender);

	public enum ACO
	{
		NONE                = 0,
		AUTOSUGGEST         = 1,
		AUTOAPPEND          = 2,
		SEARCH              = 4, 
		FILTERPREFIXES      = 8,
		USETAB              = 16,
		UPDOWNKEYDROPSLIST  = 32, 
		RTLREADING          = 64
	} 
}
