/*
 * A UserControl that overrides IsEnabledCore to always return true, so this class itself never
 * reports itself disabled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace BelreRio.Controls
{
    class EnabledFlowDocument : UserControl
    {
        protected override bool IsEnabledCore
        {
            get
            {
                return true;

            }
        }
    }


}
