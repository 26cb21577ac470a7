/*
 * Splits the bound Text into one TextBlock per character and exposes them through the Items
 * collection. Setting Text runs the static change callback, which calls InitText to empty the same
 * collection instance and refill it. Because that instance is reused, clears and adds surface as
 * collection changes, while PropertyChanged is raised only when Items itself is replaced.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Slogan.View.View_OS13._1
{
    /// <summary>
    /// FlowTextBlock.xaml 的交互逻辑
    /// </summary>
    public partial class FlowTextBlock : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text",
            typeof(string), typeof(FlowTextBlock), new PropertyMetadata(null, TextChangedCallBack));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        /// <summary>
        /// Runs on every Text change; it ignores any object that is not a FlowTextBlock and
        /// swallows every exception.
        /// </summary>
        private static void TextChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                FlowTextBlock flowTextBlock = d as FlowTextBlock;

                if (flowTextBlock == null) return;

                string newValue = e.NewValue as string;

                flowTextBlock.InitText(newValue);
            }
            catch (Exception) { }
        }

        public ObservableCollection<TextBlock> Items
        {
            get
            {
                return this.items;
            }
            set
            {
                // Replacing the collection raises PropertyChanged, so bindings pick up the new
                // instance rather than keeping the old one.
                this.items = value;
                Notify();
            }
        }

        private ObservableCollection<TextBlock> items = new ObservableCollection<TextBlock>();

        public FlowTextBlock()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Null or empty text only empties Items; otherwise, for example, "Hi" yields two
        /// TextBlocks holding "H" and "i", in order.
        /// </summary>
        private void InitText(string text)
        {
            try
            {
                if (string.IsNullOrEmpty(text))
                {
                    Items.Clear();
                    return;
                }

                Items.Clear();

                char[] chars = text.ToCharArray();

                for (int i = 0; i < chars.Length; i++)
                {
                    TextBlock textBlock = new TextBlock();
                    textBlock.Text = text[i].ToString();
                    Items.Add(textBlock);
                }
            }
            catch (Exception) { }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills name with the calling member, so the Items setter raises the
        /// event for "Items".
        /// </summary>
        private void Notify([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }


    }
}
