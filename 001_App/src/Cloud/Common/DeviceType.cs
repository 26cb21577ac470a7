/*
 * Device categories; Unknown is 65535, apart from the sequential values 0–2.
 */
namespace App.Cloud.Common
{
    enum DeviceType
    {
        PersonalComputer = 0,
        SmartPhone = 1,
        Common = 2,
        Unknown = 65535,
    }
}
