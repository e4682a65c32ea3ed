// Stands in for the Android.Bluetooth enums of Mono.Android (values as on Android).
using System;

namespace Android.Bluetooth
{
    public enum GattStatus
    {
        Success = 0
    }

    public enum ProfileState
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        Disconnecting = 3
    }

    public enum GattWriteType
    {
        NoResponse = 1,
        Default = 2
    }

    [Flags]
    public enum GattProperty
    {
        WriteNoResponse = 4,
        Write = 8,
        Notify = 16
    }

    [Flags]
    public enum GattPermission
    {
        Read = 1,
        Write = 16
    }

    public enum GattServiceType
    {
        Primary = 0
    }

    public enum BluetoothDeviceType
    {
        Unknown = 0,
        Classic = 1,
        Le = 2,
        Dual = 3
    }

    public enum BluetoothTransports
    {
        Le = 2
    }

    /// <summary>
    /// Android's adapter State also has TurningOff, 13, which this stub lacks.
    /// </summary>
    public enum State
    {
        Off = 10,
        TurningOn = 11,
        On = 12
    }

    public enum DeviceClass
    {
    }
}
