/*
 * A plain data holder that carries battery information as a single string property.
 */
namespace PelveFen.Entity.Message
{
    public class BatteryInfoMessage
    {
        private string batteryinfo;

        public string Batteryinfo
        {
            get { return batteryinfo; }
            set { batteryinfo = value; }
        }
    }
}
