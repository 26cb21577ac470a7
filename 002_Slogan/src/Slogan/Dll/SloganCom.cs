/*
 * Stores the application's base directory, read once at type initialization.
 */
using System;
namespace Slogan.Dll
{
    public class SloganCom
    {
        public SloganCom()
        {

        }
        public static String SloganExePath = AppDomain.CurrentDomain.BaseDirectory;
    }
}
