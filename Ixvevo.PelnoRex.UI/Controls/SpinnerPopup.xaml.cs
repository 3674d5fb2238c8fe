/*
 * A spinner control whose items come from DomainValues. Assigning a new SpinnerItem collection to
 * that property copies its items into spinnerScrollPanel's children. Adding to or removing from
 * the same collection afterwards does not reach the panel, because only a change of the property
 * value triggers the copy. Wrap and SelectedIndex are plain dependency properties with no change
 * handling in this class, and Reset passes straight through to the panel.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using hp.BRANEREX.UI.Toolkit.Controls;

namespace hp.BRANEREX.UI.Toolkit.Controls
{
    public partial class SpinnerPopup : UserControl, INotifyPropertyChanged
    {
        public SpinnerPopup()
        {
            InitializeComponent();
            // The metadata default is a single collection shared by every SpinnerPopup. Assigning
            // a fresh one here gives each control its own and runs the change handler, which
            // clears the panel.
            DomainValues = new ObservableCollection<SpinnerItem>();
        }

        public void Reset()
        {
            spinnerScrollPanel.Reset();
        }

        public static readonly DependencyProperty WrapProperty = DependencyProperty.Register
        (
            "Wrap", typeof(Boolean), typeof(SpinnerPopup), new PropertyMetadata(true)
        );

        public Boolean Wrap
        {
            get
            {
                return (Boolean)GetValue(WrapProperty);
            }
            set
            {
                SetValue(WrapProperty, value);
            }
        }

        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register
        (
            "SelectedIndex", typeof(Int32), typeof(SpinnerPopup), new PropertyMetadata(0)
        );

        public Int32 SelectedIndex
        {
            get
            {
                return (Int32)GetValue(SelectedIndexProperty);
            }
            set
            {
                SetValue(SelectedIndexProperty, value);
            }
        }

        public static readonly DependencyProperty DomainValuesProperty = DependencyProperty.Register
        (
            "DomainValues", typeof(ObservableCollection<SpinnerItem>), typeof(SpinnerPopup),
            new FrameworkPropertyMetadata(new ObservableCollection<SpinnerItem>(), FrameworkPropertyMetadataOptions.None, DomainValuesChangedHandler)
        );

        private static void DomainValuesChangedHandler(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            SpinnerPopup SP = o as SpinnerPopup;
            ObservableCollection<SpinnerItem> newValue = e.NewValue as ObservableCollection<SpinnerItem>;
            if (SP != null && newValue != null)
            {
                // Clearing first keeps the panel's children equal to the new collection. Each
                // SpinnerItem becomes a direct child, and an element can have only one parent
                // panel, so an item already placed in another panel makes Add throw.
                SP.spinnerScrollPanel.Children.Clear();
                for (int i = 0; i < newValue.Count; i++)
                {
                    SP.spinnerScrollPanel.Children.Add(newValue[i]);
                }
            }
        }

        public ObservableCollection<SpinnerItem> DomainValues
        {
            get
            {
                return (ObservableCollection<SpinnerItem>)GetValue(DomainValuesProperty);
            }
            set
            {
                SetValue(DomainValuesProperty, value);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String property)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}
