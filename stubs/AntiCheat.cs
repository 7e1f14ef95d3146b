// Small working replacement for the CodeStage anti-cheat asset: the obscured types hold their
// value in memory as it is (no encryption is needed where no one can tamper with it) with the
// conversions the scripts use; the speed-hack detector is never started, so Dispose has nothing
// to stop.
using System.Globalization;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt
    {
        int value;
        public static implicit operator ObscuredInt(int v) => new ObscuredInt { value = v };
        public static implicit operator int(ObscuredInt o) => o.value;
        public override string ToString() => value.ToString();
    }

    public struct ObscuredLong
    {
        long value;
        public static implicit operator ObscuredLong(long v) => new ObscuredLong { value = v };
        public static implicit operator long(ObscuredLong o) => o.value;
        public override string ToString() => value.ToString();
    }

    public struct ObscuredFloat
    {
        float value;
        public static implicit operator ObscuredFloat(float v) => new ObscuredFloat { value = v };
        public static implicit operator float(ObscuredFloat o) => o.value;
        public string ToString(string format) => value.ToString(format, CultureInfo.CurrentCulture);
        public override string ToString() => value.ToString();
    }
}

namespace CodeStage.AntiCheat.Detectors
{
    public static class SpeedHackDetector
    {
        public static bool isRunning { get; private set; }
        public static void Dispose() => isRunning = false;
    }
}
