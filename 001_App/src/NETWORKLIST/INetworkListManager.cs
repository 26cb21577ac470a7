/*
 * Embedded COM interop declaration that exposes only the internet-connectivity property, bound by
 * its GUID and dispatch ID 5.
 */
namespace NETWORKLIST
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport]
    [TypeIdentifier]
    [Guid("DCB00000-570F-4A9B-8D69-199FDBA5723B")]
    public interface INetworkListManager
    {
        [DispId(5)]
        bool IsConnectedToInternet { [DispId(5), MethodImpl(MethodImplOptions.InternalCall)] get; }
    }
}
