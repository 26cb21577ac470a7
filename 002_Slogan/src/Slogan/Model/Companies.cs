namespace Slogan.Model
{
    /// <summary>
    /// The maker of a nearby device, from its company id (OShareDevice.Company).
    /// </summary>
    public enum Companies
    {
        Others,
        Realme,
        Lanbetec,
        Vivo,
        BlackShark,
        XiaoMi,
        OnePlus,
        Meizu,
        RedMagic,
        Nubia,
        Samsung,
        ZTE,
        Smartisan,
        Lenovo,
        Moto,
        ROG,
        Asus,
        Hisense
    }
}
