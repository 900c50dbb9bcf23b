/*
 * Describes shock sensor settings as JSON properties, with datarate, duration and threshold always
 * present and all other fields nullable. The first value constructor picks a sensingAxes bit
 * pattern from the EN60721 class, or uses fixed values when shock is off. The customer-ID overload
 * chains to it and then adds the tilt and fall-duration settings and a full write mask. Read-backs
 * are copied from a GlogShock or an IConfigShockExt, both taking scale from the static
 * GlogShock.Scale. ToString omits null fields.
 */
using DataModel.Enums;
using DataModel.Glog;
using Newtonsoft.Json;

namespace DataModel.Json
{
    public class ConfigShock
    {
        [JsonConstructor]
        public ConfigShock() { }

        /// <summary>
        /// Chains to the parameterless constructor first. Only datarate, duration, threshold and
        /// sensingAxes are set here, and writeMask stays null.
        /// </summary>
        internal ConfigShock(bool isShockActive, int shockDatarate, double shockDuration, double shockThreshold, EN60721Class en60721Classification)
            : this()
        {
            if (isShockActive)
            {
                int sensingAxes;
                // Every active pattern keeps the low three bits set (0b111) and differs only in
                // bits 6 and 7. 2M4 sets bit 6 (71), 2M5 sets bit 7 (135), 2M6 sets both
                // (0b1100_0111 = 199), and any other class sets neither (7).
                switch (en60721Classification)
                {
                    case EN60721Class.Classification2M4:
                        sensingAxes = 0b0100_0111;
                        break;
                    case EN60721Class.Classification2M5:
                        sensingAxes = 0b1000_0111;
                        break;
                    case EN60721Class.Classification2M6:
                        sensingAxes = 0b1100_0111;
                        break;
                    default:
                        sensingAxes = 0b0000_0111;
                        break;
                }
                datarate = shockDatarate;
                duration = shockDuration;
                threshold = shockThreshold;
                // The "this." prefix is needed because the local sensingAxes shadows the property
                // of the same name.
                this.sensingAxes = sensingAxes;
            }
            else
            {
                // When shock is inactive, the caller's datarate, duration and threshold are
                // ignored and these fixed values are used, with sensingAxes set to 0.
                threshold = 16;
                duration = 127000;
                datarate = 1;
                sensingAxes = 0;
            }
        }

        /// <summary>
        /// customerId is a char, so the != 0 test checks for the null character, not the digit '0'.
        /// </summary>
        internal ConfigShock(bool isShockActive, int shockDatarate, double shockDuration, double shockThreshold, EN60721Class en60721Classification, char customerId)
            : this(isShockActive, shockDatarate, shockDuration, shockThreshold, en60721Classification)
        {
            positionCurrent = 0;
            if (customerId != 0)
            {
                fallDuration = Globals.ShockFallDurationToUseTiltIntervalAsCloudSetting;
                // Masking with 0x7f keeps the low seven bits of the character code. For example,
                // 'A' (65) stays 65, while a code of 200 becomes 72.
                tiltInterval = customerId & 0x7f;
            }
            else
            {
                fallDuration = 0;
                tiltInterval = 0;
            }
            // The full mask is set whether or not shock is active, so the inactive defaults from
            // the chained constructor are also marked for writing.
            writeMask = ShockWriteFlags.Datarate | ShockWriteFlags.Duration | ShockWriteFlags.Threshold | ShockWriteFlags.SensingAxes |
                ShockWriteFlags.FallDuration | ShockWriteFlags.TiltInterval | ShockWriteFlags.CurrentPosition;
        }

        internal ConfigShock(GlogShock glogShock)
        {
            datarate = glogShock.Datarate;
            duration = glogShock.Duration;
            fallDuration = glogShock.FallDuration;
            fifoDepth = glogShock.FifoDepth;
            positionCurrent = glogShock.PositionCurrent;
            positionStable = glogShock.PositionStable;
            powerdown = glogShock.PowerDown;
            sensingAxes = glogShock.SensingAxes;
            scale = GlogShock.Scale;
            threshold = glogShock.Threshold;
            tiltInterval = glogShock.TiltInterval;
            writeMask = glogShock.WriteMask;
        }

        /// <summary>
        /// Datarate, duration, powerdown, threshold and writeMask come from the source's
        /// properties; the remaining fields are read from its Raw member.
        /// </summary>
        internal ConfigShock(IConfigShockExt configShockExt)
        {
            datarate = configShockExt.Datarate;
            duration = configShockExt.Duration;
            fallDuration = configShockExt.Raw.fallDuration;
            fifoDepth = configShockExt.Raw.fifoDepth;
            positionCurrent = configShockExt.Raw.positionCurrent;
            positionStable = configShockExt.Raw.positionStable;
            powerdown = configShockExt.PowerDown;
            sensingAxes = configShockExt.Raw.sensingAxes;
            scale = GlogShock.Scale;
            threshold = configShockExt.Threshold;
            tiltInterval = configShockExt.Raw.tiltInterval;
            writeMask = configShockExt.WriteMask;
        }

        /// <summary>
        /// datarate, duration and threshold are non-nullable and always printed. Every other line
        /// is dropped when its value is null.
        /// </summary>
        public override string ToString()
        {
            return (!powerdown.HasValue ? "" : $"  powerdown: {powerdown}\n") +
                $"  datarate: {datarate}\n" +
                $"  duration: {duration}\n" +
                (!scale.HasValue ? "" : $"  scale: {scale}\n") +
                $"  threshold: {threshold}\n" +
                (!fifoDepth.HasValue ? "" : $"  fifoDepth: {fifoDepth}\n") +
                (!sensingAxes.HasValue ? "" : $"  sensingAxes: {sensingAxes}\n") +
                (!fallDuration.HasValue ? "" : $"  fallDuration: {fallDuration}\n") +
                (!tiltInterval.HasValue ? "" : $"  tiltInterval: {tiltInterval}\n") +
                (!positionCurrent.HasValue ? "" : $"  positionCurrent: {positionCurrent}\n") +
                (!positionStable.HasValue ? "" : $"  positionStable: {positionStable}\n") +
                (!writeMask.HasValue ? "" : $"  writeMask: {writeMask}\n");
        }

        public bool? powerdown { get; set; }
        public int datarate { get; set; }
        public double duration { get; set; }
        public int? scale { get; set; }
        public double threshold { get; set; }
        public int? fifoDepth { get; set; }
        public int? sensingAxes { get; set; }
        public int? fallDuration { get; set; }
        public int? tiltInterval { get; set; }
        public int? positionCurrent { get; set; }
        public int? positionStable { get; set; }
        public ShockWriteFlags? writeMask { get; set; }
    }
}
