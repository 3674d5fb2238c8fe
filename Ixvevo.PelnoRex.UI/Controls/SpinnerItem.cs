/*
 * Plain content element that carries a caller-supplied string value and an integer index, both
 * fixed at construction and exposed read-only.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace hp.BRANEREX.UI.Toolkit.Controls
{
	public class SpinnerItem : ContentControl
	{
		private string _value;
		private int _index;

		public string Value
		{
			get { return _value; }
		}

		public int Index
		{
			get{ return _index;}
		}

		public SpinnerItem(string value, int index)
		{
			_value = value;
			_index = index;
		}
	}
}
