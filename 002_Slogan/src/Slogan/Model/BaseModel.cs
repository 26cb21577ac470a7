/*
 * Provides the shared INotifyPropertyChanged base for the model classes. Each subclass setter
 * passes its own property name string to NotifyPropertyChanged so that WPF bindings refresh.
 */
using System.ComponentModel;

namespace Slogan.Model
{
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 数据项更新的属性名
        /// </summary>
        /// <param name="propertyName"></param>
        public void NotifyPropertyChanged(string propertyName)
        {
            // With no subscriber the event field is null, so the call does nothing instead of
            // throwing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
