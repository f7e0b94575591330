// Stand-in for the DeviceChange helper script (not its code): a component the scene adds; its Update raises
// OnOrientationChange when Input.deviceOrientation changes.
using System;
using UnityEngine;

public class DeviceChange : MonoBehaviour
{
    public static event Action<DeviceOrientation> OnOrientationChange;

    static DeviceChange()
    {
        Host.Unloading += () => OnOrientationChange = null;
    }

    private DeviceOrientation orientation;

    private void Awake()
    {
        orientation = Input.deviceOrientation;
    }

    private void Update()
    {
        if (Input.deviceOrientation == orientation)
            return;
        orientation = Input.deviceOrientation;
        if (OnOrientationChange != null)
            OnOrientationChange(orientation);
    }
}
