/*
 * Holds a position fix and an optional address, turning a missing accuracy or altitude into 0. It
 * renders as the address when one is set, otherwise as latitude and longitude with six decimals.
 */
using Language;


namespace EldaDor.Models;


public class GeoLocationData
{
    public GeoLocationData(double? accuracy, double? altitude, double latitude, double longitude, string address)
    {
        Accuracy = (float)(accuracy ?? 0);
        Altitude = altitude ?? 0;
        Latitude = latitude;
        Longitude = longitude;
        Address = address;
    }

    public float Accuracy { get; }
    public double Altitude { get; }
    public double Latitude { get; }
    public double Longitude { get; }
    public string Address { get; }

    public override string ToString()
    {
        if (!string.IsNullOrEmpty(Address))
        {
            return Address;
        }

        // A fix whose four values are all 0 counts as no location and yields an empty string.
        if (Latitude != 0.0 || Longitude != 0.0 || Altitude != 0.0 || Accuracy != 0.0)
        {
            return $"{Strings.Location}: LAT={Latitude:f6} LON={Longitude:f6}";
        }

        return string.Empty;
    }
}
