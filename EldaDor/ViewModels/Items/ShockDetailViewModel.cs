/*
 * Builds a read-only display model for one shock event's details: a local timestamp, the event
 * value as text, one chart series per axis, and, when the device reports an EN 60721
 * classification, per-axis exceed flags plus an icon brush and geometry. The constructor does all
 * the work once and every property is get-only, so new details need a new instance. GetChartItems
 * turns each axis's points into labelled ChartItems, and the constructor wraps each array in a
 * ChartData with a range shared by all three axes. A classification other than none, 2M4, 2M5 or
 * 2M6 makes the constructor throw.
 */
using DataModel;
using DataModel.Enums;
using DataModel.Extension;
using EldaDor.Models;
using System.Diagnostics.CodeAnalysis;
using System;
using System.Linq;

namespace EldaDor.ViewModels.Items
{
    /// <summary>
    /// A ViewModel for the shock event detail records of the environmental data list.
    /// </summary>
    public class ShockDetailViewModel
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="shockEventDetails">The shock event details.</param>
        /// <param name="limitShockValuesTo16">True if the graph shall be limited to +/- 16g.</param>
        public ShockDetailViewModel(ShockEventDetails shockEventDetails, bool limitShockValuesTo16)
        {
            // The timestamp is converted to local time and formatted in the current culture by the
            // same extension the list item base class uses, so it reads the same as the list rows.
            Timestamp = shockEventDetails.Timestamp.ToLocalTimeCurrentCultureString();
            // Interpolation applies the current culture's default formatting to Value; no
            // rounding, fixed decimals or unit are added here.
            ShockValue = $"{shockEventDetails.Value}";
            // The bounds and the last argument come from one flag: true gives -16, 16 and 4, false
            // gives -25, 25 and 5. All three axes must get the same values, or the X, Y and Z
            // charts would be drawn on different scales.
            ChartDataX = new ChartData(GetChartItems(shockEventDetails.ShockDetailsX, shockEventDetails.SamplingInterval), limitShockValuesTo16 ? -16 : -25, limitShockValuesTo16 ? 16 : 25, limitShockValuesTo16 ? 4 : 5);
            // Same bounds expression as the X axis; change all three calls together.
            ChartDataY = new ChartData(GetChartItems(shockEventDetails.ShockDetailsY, shockEventDetails.SamplingInterval), limitShockValuesTo16 ? -16 : -25, limitShockValuesTo16 ? 16 : 25, limitShockValuesTo16 ? 4 : 5);
            // The Z axis completes the set; all three series share the event's sampling interval,
            // so their labels also use the same number format.
            ChartDataZ = new ChartData(GetChartItems(shockEventDetails.ShockDetailsZ, shockEventDetails.SamplingInterval), limitShockValuesTo16 ? -16 : -25, limitShockValuesTo16 ? 16 : 25, limitShockValuesTo16 ? 4 : 5);

            // With no classification the constructor stops here, so ShockEN60721Classification and
            // the three exceed flags stay false and IconColor and IconData stay null. Bindings for
            // the icon must cope with a null brush and geometry.
            if (shockEventDetails.EN60721Classification == EN60721Class.ClassificationNone) return;
            // This is set before the switch, but if the switch throws no instance is returned. So
            // on any object a caller receives, true here means IconData is set.
            ShockEN60721Classification = true;
            // The per-axis flags are copied from the details as they are and are not derived from
            // the chart samples.
            EN60721ClassExceededXAxis = shockEventDetails.EN60721ClassExceededXAxis;
            EN60721ClassExceededYAxis = shockEventDetails.EN60721ClassExceededYAxis;
            EN60721ClassExceededZAxis = shockEventDetails.EN60721ClassExceededZAxis;

            // The brush follows the overall EN60721ClassExceeded flag, not the per-axis flags, so
            // the icon color and the axis flags come from separate fields. The colors come from
            // fixed hex strings rather than from Application resources as in the other item view
            // models.
            IconColor = shockEventDetails.EN60721ClassExceeded ? new Xamarin.Forms.SolidColorBrush(Xamarin.Forms.Color.FromHex("E0001A")) : new Xamarin.Forms.SolidColorBrush(Xamarin.Forms.Color.FromHex("607D8B"));

            // Each case creates a new PathGeometryConverter and parses fixed path markup with the
            // invariant culture. The decimal points in the markup therefore parse the same in
            // every locale, and each instance holds its own Geometry.
            switch (shockEventDetails.EN60721Classification)
            {
                // Geometry for the 2M4 class.
                case EN60721Class.Classification2M4:
                    // The converter returns object, so the cast to Geometry is needed to assign
                    // IconData.
                    IconData = (Xamarin.Forms.Shapes.Geometry)new Xamarin.Forms.Shapes.PathGeometryConverter().ConvertFromInvariantString("M 9.6859903,16.457517 c -0.552149,0 -1.0479086,0.142149 -1.4872786,0.426447 v 0.979771 c 0.3970777,-0.345387 0.8129517,-0.518081 1.2476224,-0.518081 0.2514043,0 0.4381952,0.05522 0.5603729,0.165645 0.122178,0.11043 0.183267,0.273726 0.183267,0.489886 0,0.11043 -0.0188,0.214987 -0.05639,0.313666 -0.03759,0.09633 -0.09516,0.192666 -0.1726937,0.288998 -0.075186,0.09398 -0.1691692,0.18914 -0.2819486,0.285472 -0.1104298,0.09633 -0.2396562,0.197367 -0.3876792,0.303097 -0.1409742,0.101031 -0.2901719,0.214986 -0.4475933,0.341861 -0.1550716,0.124529 -0.2983957,0.269027 -0.4299716,0.433496 -0.1315759,0.162121 -0.240831,0.346563 -0.3277653,0.553324 -0.086934,0.204413 -0.130401,0.435846 -0.130401,0.694299 v 0.380631 H 11.317768 V 20.672646 H 9.1749587 c 0,-0.06579 0.023496,-0.1351 0.070487,-0.207936 0.046991,-0.07284 0.1104299,-0.146849 0.1903155,-0.222034 0.079885,-0.07754 0.1715184,-0.155073 0.2748996,-0.232609 0.1057308,-0.07988 0.2149858,-0.159771 0.3277652,-0.239657 0.16682,-0.115128 0.327765,-0.233782 0.482837,-0.355958 0.155072,-0.124529 0.291347,-0.260804 0.408826,-0.408827 0.119828,-0.148022 0.214985,-0.312492 0.285472,-0.493409 0.07284,-0.180917 0.109256,-0.387679 0.109256,-0.620286 0,-0.21851 -0.03759,-0.415874 -0.11278,-0.592092 C 11.1392,17.121271 11.032295,16.969723 10.891321,16.845196 10.750346,16.720669 10.577653,16.625511 10.37324,16.559723 10.171177,16.491586 9.942094,16.457517 9.6859903,16.457517 Z m 2.7137547,0.08458 v 5.053928 h 1.025588 v -2.794817 c 0,-0.37593 -0.01527,-0.812949 -0.04582,-1.311059 h 0.03172 c 0.07284,0.378281 0.125702,0.613237 0.158596,0.704872 l 1.20533,3.401004 h 0.93043 l 1.184184,-3.43625 c 0.04699,-0.136274 0.09986,-0.359482 0.158596,-0.669626 h 0.0282 c -0.0282,0.394728 -0.04229,0.755387 -0.04229,1.081977 v 3.023899 h 1.12427 V 16.542097 H 16.53382 l -1.032636,2.988654 c -0.07049,0.206762 -0.13745,0.449944 -0.200889,0.729542 h -0.02115 c -0.03759,-0.242007 -0.09751,-0.482837 -0.179742,-0.722494 l -1.032637,-2.995702 z m 8.652297,0 c -0.117479,0.253754 -0.260804,0.52043 -0.429971,0.800029 -0.16682,0.27725 -0.347737,0.553324 -0.542752,0.828223 -0.195014,0.2749 -0.397078,0.542752 -0.606188,0.803553 -0.209114,0.258453 -0.411176,0.496935 -0.606191,0.715445 v 0.870516 h 2.202723 v 1.036162 h 1.015015 v -1.036162 h 0.606191 v -0.831748 h -0.606191 v -3.186018 z m 0.01763,1.420316 v 1.765702 h -1.20533 c 0.101033,-0.124527 0.205588,-0.257278 0.313669,-0.398252 0.108081,-0.143323 0.214984,-0.290174 0.320716,-0.440546 0.10573,-0.152723 0.206763,-0.306619 0.303095,-0.461689 0.09633,-0.157422 0.185615,-0.312495 0.26785,-0.465215 z");
                    break;
                // Geometry for the 2M5 class; parsed the same way as the 2M4 case.
                case EN60721Class.Classification2M5:
                    IconData = (Xamarin.Forms.Shapes.Geometry)new Xamarin.Forms.Shapes.PathGeometryConverter().ConvertFromInvariantString("M 9.72014,16.457517 c -0.563045,0 -1.068587,0.144954 -1.516627,0.434862 v 0.999105 c 0.404913,-0.352203 0.828994,-0.528304 1.272241,-0.528304 0.256366,0 0.446842,0.0563 0.571431,0.168913 0.124589,0.112609 0.186883,0.279127 0.186883,0.499553 0,0.112609 -0.01917,0.21923 -0.0575,0.319857 -0.03834,0.09823 -0.09704,0.196467 -0.176102,0.2947 -0.07667,0.09584 -0.172507,0.192872 -0.287512,0.291105 -0.112609,0.09823 -0.244385,0.201261 -0.395329,0.309078 -0.143756,0.103024 -0.295898,0.219228 -0.456426,0.348607 -0.158131,0.126986 -0.304284,0.274336 -0.438456,0.44205 -0.134172,0.16532 -0.245583,0.353402 -0.334233,0.564243 -0.08865,0.208447 -0.132974,0.444446 -0.132974,0.707999 v 0.388141 h 3.428583 V 20.755823 H 9.199026 c 0,-0.06709 0.02396,-0.137766 0.07188,-0.212039 0.04792,-0.07428 0.112609,-0.149747 0.194071,-0.226416 0.08146,-0.07907 0.174903,-0.158132 0.280324,-0.237199 0.107817,-0.08146 0.219228,-0.162924 0.334233,-0.244386 0.170111,-0.117399 0.334233,-0.238395 0.492365,-0.362982 0.158132,-0.126986 0.297096,-0.26595 0.416893,-0.416894 0.122192,-0.150943 0.219228,-0.318658 0.291106,-0.503145 0.07427,-0.184487 0.111411,-0.395329 0.111411,-0.632527 0,-0.222822 -0.03834,-0.424081 -0.115005,-0.603776 -0.07427,-0.182091 -0.183289,-0.336629 -0.327045,-0.463613 -0.143756,-0.126985 -0.319858,-0.22402 -0.528304,-0.291106 -0.206051,-0.06948 -0.439654,-0.104223 -0.700811,-0.104223 z m 2.767305,0.08625 v 5.153656 h 1.045825 v -2.849965 c 0,-0.383349 -0.01557,-0.828992 -0.04672,-1.336931 h 0.03234 c 0.07427,0.385745 0.128182,0.625338 0.161725,0.718781 l 1.229115,3.468115 h 0.94879 l 1.207551,-3.504056 c 0.04792,-0.138964 0.101828,-0.366577 0.161726,-0.68284 h 0.02875 c -0.02875,0.402517 -0.04313,0.770294 -0.04313,1.103327 v 3.083569 h 1.146454 v -5.153656 h -1.656789 l -1.053013,3.047629 c -0.07188,0.210843 -0.140162,0.458822 -0.204852,0.743938 h -0.02156 c -0.03833,-0.246782 -0.09943,-0.492364 -0.183289,-0.736751 l -1.053013,-3.054816 z m 7.238119,0 -0.19407,2.875121 c 0.347411,-0.04073 0.654089,-0.06109 0.92004,-0.06109 0.721174,0 1.081762,0.255167 1.081762,0.7655 0,0.244387 -0.08505,0.438459 -0.255166,0.582214 -0.167716,0.14136 -0.401321,0.212039 -0.700811,0.212039 -0.397725,0 -0.772688,-0.107816 -1.124891,-0.323451 v 0.970354 c 0.337828,0.148547 0.754719,0.222822 1.250678,0.222822 0.610962,0 1.094941,-0.16412 1.451937,-0.492364 0.356994,-0.330639 0.535491,-0.755918 0.535491,-1.275836 0,-0.469604 -0.149745,-0.843371 -0.449238,-1.121297 -0.29949,-0.27793 -0.713988,-0.416894 -1.24349,-0.416894 -0.134172,0 -0.293502,0.0072 -0.477989,0.02156 l 0.07188,-1.031451 h 1.861639 v -0.927227 z");
                    break;
                // Geometry for the 2M6 class; parsed the same way as the other cases.
                case EN60721Class.Classification2M6:
                    IconData = (Xamarin.Forms.Shapes.Geometry)new Xamarin.Forms.Shapes.PathGeometryConverter().ConvertFromInvariantString("M 9.6917676,16.457517 c -0.5539914,0 -1.0514053,0.142623 -1.4922412,0.42787 v 0.983041 c 0.3984025,-0.34654 0.8156641,-0.51981 1.2517852,-0.51981 0.2522434,0 0.4396574,0.0554 0.5622434,0.166198 0.122585,0.110798 0.183877,0.274639 0.183877,0.49152 0,0.110799 -0.01886,0.215705 -0.05658,0.314714 -0.03772,0.09665 -0.09548,0.193309 -0.1732701,0.289962 -0.075437,0.0943 -0.1697337,0.189771 -0.2828894,0.286425 -0.1107982,0.09665 -0.2404558,0.198025 -0.3889729,0.304108 -0.1414445,0.101368 -0.2911401,0.215703 -0.4490868,0.343002 -0.1555891,0.124944 -0.2993913,0.269925 -0.4314064,0.434942 -0.1320149,0.162662 -0.2416345,0.34772 -0.3288588,0.555171 -0.087224,0.205095 -0.1308363,0.4373 -0.1308363,0.696615 v 0.381901 H 11.32899 V 20.686712 H 9.1790308 c 0,-0.06601 0.023574,-0.135551 0.070722,-0.20863 0.047148,-0.07308 0.1107985,-0.147339 0.1909506,-0.222775 0.080152,-0.0778 0.1720907,-0.15559 0.2758169,-0.233385 0.1060836,-0.08015 0.2157033,-0.160304 0.3288597,-0.240456 0.167376,-0.115512 0.328858,-0.234562 0.484448,-0.357146 0.155589,-0.124945 0.292319,-0.261675 0.410189,-0.410191 0.120228,-0.148516 0.215704,-0.313535 0.286426,-0.495056 0.07308,-0.18152 0.10962,-0.388973 0.10962,-0.622356 0,-0.21924 -0.03772,-0.417262 -0.113156,-0.594068 -0.07308,-0.179163 -0.180342,-0.331216 -0.321787,-0.456159 -0.141445,-0.124943 -0.314715,-0.220418 -0.519809,-0.286426 -0.202738,-0.06836 -0.4325853,-0.102547 -0.6895434,-0.102547 z m 11.7257654,0 c -0.35361,0 -0.671862,0.06954 -0.954752,0.208631 -0.282889,0.13673 -0.524522,0.331216 -0.724903,0.583459 -0.198025,0.252243 -0.351256,0.556349 -0.459696,0.912317 -0.106085,0.353614 -0.159124,0.74848 -0.159124,1.184601 0,0.370113 0.04125,0.70133 0.123762,0.993647 0.08251,0.29232 0.201559,0.539849 0.35715,0.742585 0.155588,0.200383 0.345359,0.353613 0.569314,0.459698 0.226311,0.106083 0.482091,0.159124 0.767337,0.159124 0.2546,0 0.489162,-0.04479 0.703687,-0.134372 0.214524,-0.09194 0.399581,-0.216882 0.555171,-0.374829 0.155589,-0.160303 0.276995,-0.348897 0.364219,-0.565779 0.08722,-0.21688 0.130836,-0.450265 0.130836,-0.70015 0,-0.235742 -0.033,-0.450266 -0.09901,-0.643573 -0.06601,-0.193309 -0.159125,-0.358328 -0.279353,-0.495058 -0.120228,-0.139089 -0.265211,-0.24635 -0.434943,-0.321786 -0.169732,-0.07544 -0.359504,-0.113156 -0.569314,-0.113156 -0.469126,0 -0.823916,0.166197 -1.064373,0.498593 h -0.02122 c 0.0047,-0.233385 0.03772,-0.444373 0.09901,-0.632966 0.06365,-0.190951 0.149695,-0.353611 0.258137,-0.487984 0.110798,-0.134372 0.242812,-0.238098 0.396045,-0.311178 0.153233,-0.07308 0.324145,-0.10962 0.512736,-0.10962 0.304109,0 0.584639,0.07308 0.841597,0.219239 v -0.933534 c -0.216882,-0.09194 -0.52099,-0.137909 -0.912318,-0.137909 z m -9.002955,0.08487 v 5.070792 h 1.02901 v -2.804142 c 0,-0.377185 -0.01532,-0.815663 -0.04597,-1.315435 h 0.03183 c 0.07308,0.379543 0.126121,0.615284 0.159125,0.707225 l 1.209352,3.412352 h 0.933535 l 1.188136,-3.447716 c 0.04715,-0.136729 0.100189,-0.360682 0.159125,-0.671861 h 0.02829 c -0.02829,0.396045 -0.04243,0.757909 -0.04243,1.085588 v 3.033989 h 1.128022 v -5.070792 h -1.63015 l -1.036083,2.998626 c -0.07072,0.207453 -0.137908,0.451446 -0.201558,0.731977 h -0.02122 c -0.03772,-0.242814 -0.09783,-0.484448 -0.180342,-0.724905 l -1.036082,-3.005698 z m 8.514971,2.637943 c 0.44555,0 0.668325,0.272281 0.668325,0.816844 0,0.124941 -0.01532,0.240455 -0.04597,0.346537 -0.03065,0.103728 -0.07544,0.193309 -0.134374,0.268747 -0.05658,0.07308 -0.12612,0.130834 -0.20863,0.17327 -0.08015,0.04007 -0.170914,0.06011 -0.272282,0.06011 -0.10137,0 -0.193307,-0.02358 -0.275817,-0.07072 -0.08251,-0.04715 -0.154409,-0.1108 -0.215703,-0.190952 -0.05894,-0.08251 -0.104904,-0.177984 -0.137909,-0.286424 -0.033,-0.108442 -0.0495,-0.225133 -0.0495,-0.350078 0,-0.113154 0.01532,-0.215701 0.04597,-0.307642 0.033,-0.0943 0.07897,-0.175627 0.137906,-0.243991 0.05894,-0.06836 0.12966,-0.121405 0.212169,-0.159126 0.08251,-0.03772 0.174449,-0.05658 0.275817,-0.05658 z");
                    break;
                // ClassificationNone has already returned above, so only enum values outside the
                // three listed classes reach this point.
                default:
                    // Throwing here aborts construction even though the timestamp, charts and
                    // flags are already set, and the caller gets no object. A new class needs its
                    // own case here, or details carrying it cannot be shown.
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Convert the sample points into an array of ChartItems.
        /// </summary>
        /// <param name="points">The shock details cache items.</param>
        /// <param name="samplingInterval">The sampling interval in ms.</param>
        /// <returns>The converted array of ChartItems.</returns>
        [SuppressMessage("ReSharper", "PossibleMultipleEnumeration")]
        private static ChartItem[] GetChartItems(System.Collections.Generic.IEnumerable<ShockDetailsPoint> points, double samplingInterval)
        {
            // The label precision falls as the sampling interval grows. For example, an interval
            // of 0.5 ms picks "{0:N3}", so 1.25 ms becomes "1.250". An interval of 2 ms picks
            // "{0:N1}", so 12 ms becomes "12.0". An interval of 10 ms picks "{0:N0}", so 120 ms
            // becomes "120". Zero and negative intervals fall into the first branch. N formats add
            // the current culture's group separator, as in "1,500" under en-US.
            var format = samplingInterval switch
            {
                < 1 => "{0:N3}",
                < 5 => "{0:N1}",
                _ => "{0:N0}",
            };
            // The sequence is enumerated once, by ToArray, and each point keeps its order with its
            // Milliseconds formatted as the label and its Value as the value. An empty sequence
            // gives an empty array, and a null sequence makes Select throw ArgumentNullException.
            // string.Format uses the current culture, so the decimal separator in the labels
            // follows the device locale.
            return points.Select(point => new ChartItem(string.Format(format, point.Milliseconds), point.Value)).ToArray();
        }

        /// <summary>
        /// Used as a complete string including timestamp and unit.
        /// </summary>
        public string Timestamp { get; }

        /// <summary>
        /// The shock / free fall event value.
        /// </summary>
        public string ShockValue { get; }

        /// <summary>
        /// The shock details X-axis as a ChartData object.
        /// </summary>
        internal ChartData ChartDataX { get; }

        /// <summary>
        /// The shock details Y-axis as a ChartData object.
        /// </summary>
        internal ChartData ChartDataY { get; }

        /// <summary>
        /// The shock details Z-axis as a ChartData object.
        /// </summary>
        internal ChartData ChartDataZ { get; }

        /// <summary>
        /// True if device offers / uses shock EN60721 classification.
        /// </summary>
        public bool ShockEN60721Classification { get; }

        /// <summary>
        /// True if the EN60721 classification class was exceeded in the X-axis.
        /// </summary>
        public bool EN60721ClassExceededXAxis { get; }

        /// <summary>
        /// True if the EN60721 classification class was exceeded in the Y-axis.
        /// </summary>
        public bool EN60721ClassExceededYAxis { get; }

        /// <summary>
        /// True if the EN60721 classification class was exceeded in the Z-axis.
        /// </summary>
        public bool EN60721ClassExceededZAxis { get; }

        /// <summary>
        /// The icon color for the EN60721 icon.
        /// </summary>
        public Xamarin.Forms.Brush IconColor { get; }

        /// <summary>
        /// The icon geometry data.
        /// </summary>
        public Xamarin.Forms.Shapes.Geometry IconData { get; }
    }
}
