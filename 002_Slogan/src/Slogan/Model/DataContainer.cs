/*
 * Holds process-wide state in static members, shared by all callers without any instance. It keeps
 * an int-to-string dictionary, two separate observable notification collections, two flags and a
 * lock object. GetDataContainer lazily creates the single instance, and the private constructor
 * stops other code from creating one. Because the static properties do not raise PropertyChanged,
 * bindings keep the old collection when a setter replaces it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Slogan.Model
{
    public class DataContainer : BaseModel
    {

        /// <summary>
        /// Replacing KeyValues through its setter swaps the whole dictionary, and readers holding
        /// the old reference keep using it.
        /// </summary>
        private static Dictionary<int, string> _keyValues = new Dictionary<int, string>();

        public static Dictionary<int, string> KeyValues
        {
            get { return _keyValues; }
            set
            {
                _keyValues = value;
            }
        }
        /// <summary>
        /// listT and list are independent collections, and an item added to one does not appear in
        /// the other.
        /// </summary>
        private static ObservableCollection<IcdfNotificationCRedef> _listT = new ObservableCollection<IcdfNotificationCRedef>();
        public static ObservableCollection<IcdfNotificationCRedef> listT
        {
            get { return _listT; }
            set
            {
                _listT = value;
            }
        }

        private static ObservableCollection<IcdfNotificationCRedef> _list = new ObservableCollection<IcdfNotificationCRedef>();

        public static ObservableCollection<IcdfNotificationCRedef> list
        {
            get { return _list; }
            set {
                // Only this setter takes the lock on obj, and only while it swaps the reference.
                // Code that wants the swap to be exclusive must lock the same obj.
                lock (obj)
                {
                    _list = value;
                }
            }
        }

        public static bool IsNonDisturb;
        public static bool IsGetReplyFocused;
        public static object obj = new object();
        public static DataContainer container;

        /// <summary>
        /// The first call creates the instance and later calls return that same object. There is no
        /// lock around the null check.
        /// </summary>
        public static DataContainer GetDataContainer()
        {
            if (container == null)
            {
                container = new DataContainer();
            }

            return container;
        }

        private DataContainer()
        {

        }
    }
}
