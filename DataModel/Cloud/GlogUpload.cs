namespace DataModel.Cloud
{
    /// <summary>
    /// Where a reading was taken, sent with its payload to the cloud.
    /// </summary>
    public class GlogUpload
    {
        public float LocationAccuracy { get; set; }

        public double LocationAltitude { get; set; }

        public double LocationLatitude { get; set; }

        public double LocationLongitude { get; set; }
    }
}
