/*
 * Declares, for COM late binding, the subset of the Windows Firewall automation interfaces a
 * caller needs to read or change firewall settings. There are two routes in. The per-profile route
 * goes from INetFwMgr.LocalPolicy to INetFwPolicy.GetProfileByType, then to
 * INetFwProfile.AuthorizedApplications, where INetFwAuthorizedApplication entries are added or
 * removed. The rule route goes through INetFwPolicy2.Rules, whose entries are described by
 * INetFwRule. Each interface is marked TypeIdentifier with its Guid, so it is treated as
 * equivalent to any other declaration carrying the same GUID.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace NetFwTypeLib
{
    /// <summary>
    /// Starting point of the per-profile route. Only LocalPolicy is declared, so the rest of the
    /// manager is unreachable through this type.
    /// </summary>
    [ComImport]
    [Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwMgr
    {
        #region Methods

        /// <summary>
        /// The getter returns a live interface pointer to the local policy. Calls on it go straight
        /// to the firewall service, not to a copy.
        /// </summary>
        [DispId(1)]
        INetFwPolicy LocalPolicy { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        #endregion
    }
    
    /// <summary>
    /// Rule-based policy. It is reached separately from INetFwMgr, and only its Rules collection is
    /// declared here.
    /// </summary>
    [ComImport]
    [Guid("98325047-C671-4174-8D81-DEFCD3F03186")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwPolicy2
    {
        #region Methods

        /// <summary>
        /// Rules is read-only here. Rules are changed through the returned collection, not by
        /// replacing it.
        /// </summary>
        [DispId(7)]
        INetFwRules Rules { [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        #endregion
    }

    /// <summary>
    /// Legacy policy object returned by INetFwMgr.LocalPolicy. Its only declared member is the
    /// profile lookup.
    /// </summary>
    [ComImport]
    [Guid("D46D2478-9AC9-4008-9DC7-5563CE5536CC")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwPolicy
    {
        #region Methods

        /// <summary>
        /// The profileType argument selects which profile's settings come back. Changes made
        /// through the returned INetFwProfile apply to that profile only.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        INetFwProfile GetProfileByType([In] NET_FW_PROFILE_TYPE_ profileType);
        #endregion
    }

    /// <summary>
    /// One firewall profile. It exposes just the list of applications allowed through that profile.
    /// </summary>
    [ComImport]
    [Guid("174A0DDA-E9F9-449D-993B-21AB667CA456")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwProfile
    {
        #region Methods

        /// <summary>
        /// The collection returned here is where Add and Remove on INetFwAuthorizedApplications
        /// take effect.
        /// </summary>
        [DispId(10)]
        INetFwAuthorizedApplications AuthorizedApplications { [MethodImpl(MethodImplOptions.InternalCall), DispId(10)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        #endregion
    }

    /// <summary>
    /// These interfaces are called through IDispatch, so each member binds by its DispId, not by
    /// its position in the declaration.
    /// </summary>
    [ComImport]
    [Guid("B5E64FFA-C2C5-444E-A301-FB5E00018050")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwAuthorizedApplication
    {
        #region Properties

        /// <summary>
        /// Name is a display label. Removal does not use it, because Remove keys on the image file
        /// name instead.
        /// </summary>
        [DispId(1)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Full path of the program the entry covers. Remove matches this exact string, so keep the
        /// value used when adding if the entry must be removed later.
        /// </summary>
        [DispId(2)]
        string ProcessImageFileName
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// DispIds need not be consecutive. Each one must equal the number the server assigns to
        /// that member, or the call binds to the wrong property or fails.
        /// </summary>
        [DispId(6)]
        bool Enabled
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
            [param: In]
            set;
        }
        #endregion
    }
    /// <summary>
    /// Inheriting IEnumerable lets foreach walk the authorized applications through the COM
    /// enumerator.
    /// </summary>
    [ComImport]
    [Guid("644EFD52-CCF9-486C-97A2-39F352570B30")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwAuthorizedApplications : System.Collections.IEnumerable
    {
        #region Methods

        /// <summary>
        /// The entry's Name, ProcessImageFileName and Enabled should be set before Add, since Add
        /// takes the object as a whole.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        void Add([In, MarshalAs(UnmanagedType.Interface)] NetFwTypeLib.INetFwAuthorizedApplication app);

        /// <summary>
        /// Removes by path string rather than by object. A path that matches no entry does nothing
        /// useful here.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        void Remove([In, MarshalAs(UnmanagedType.BStr)] string imageFileName);
        #endregion
    }

    /// <summary>
    /// A single firewall rule. Every declared property is read-write and bound by its DispId.
    /// </summary>
    [ComImport]
    [Guid("AF230D27-BABA-4E42-ACED-F524F22CFCE2")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwRule
    {
        #region Properties

        [DispId(1)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(2)]
        string Description
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(3)]
        string ApplicationName
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Protocol is a plain int rather than an enum, so the caller supplies the raw protocol
        /// number.
        /// </summary>
        [DispId(5)]
        int Protocol
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
            [param: In]
            set;
        }

        /// <summary>
        /// Each port or address property is marshalled as one BSTR, so several values must be
        /// packed into a single string.
        /// </summary>
        [DispId(6)]
        string LocalPorts
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(7)]
        string RemotePorts
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(7)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(7)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(8)]
        string LocalAddresses
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(8)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(8)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(9)]
        string RemoteAddresses
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(9)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(9)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Direction takes the NET_FW_RULE_DIRECTION_ enum. Its numeric value crosses the dispatch
        /// boundary unchanged.
        /// </summary>
        [DispId(11)]
        NET_FW_RULE_DIRECTION_ Direction
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
            [param: In]
            set;
        }

        [DispId(13)]
        string InterfaceTypes
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(13)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(13)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(14)]
        bool Enabled
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(14)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(14)]
            [param: In]
            set;
        }

        /// <summary>
        /// Action takes NET_FW_ACTION_. Together with Direction, it decides what the rule does to
        /// matching traffic.
        /// </summary>
        [DispId(18)]
        NET_FW_ACTION_ Action
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(18)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(18)]
            [param: In]
            set;
        }
        #endregion
    }
    
}
