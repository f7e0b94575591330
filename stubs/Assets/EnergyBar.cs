// Stand-in for Mad Pixel's Energy Bar Toolkit bar (EnergyBar, namespace Mad) (not its code): holds the current and
// maximum value a HUD bar shows.
using UnityEngine;

namespace Mad
{
    public abstract class EnergyBarBase : MonoBehaviour
    {
        public int valueCurrent;
        public int valueMax = 100;

        public void SetValueCurrent(int value)
        {
            valueCurrent = Mathf.Clamp(value, 0, valueMax);
        }

        public void SetValueMax(int value)
        {
            valueMax = value;
            valueCurrent = Mathf.Clamp(valueCurrent, 0, valueMax);
        }
    }
}

public class EnergyBar : Mad.EnergyBarBase
{
}
