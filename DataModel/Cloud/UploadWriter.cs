using System.IO;
using System.Text;
using CommonExtension;
using DataModel.Interfaces;

namespace DataModel.Cloud
{
    /// <summary>
    /// Builds the upload body, little-endian: record type length (1) and record type, location
    /// (accuracy float, altitude, latitude, longitude doubles), payload length (4) and payload,
    /// then the MD5 magic number of everything before it (ASCII).
    /// </summary>
    public class UploadWriter
    {
        private readonly IMd5Algorithm _md5Algorithm;
        private readonly BinaryWriter _binaryWriter = new BinaryWriter(new MemoryStream());

        public UploadWriter(IMd5Algorithm md5Algorithm)
        {
            _md5Algorithm = md5Algorithm;
        }

        public void WriteData(GlogUpload glogUpload, byte[] payload, byte[] recordType)
        {
            _binaryWriter.Write((byte)recordType.Length);
            _binaryWriter.Write(recordType);
            _binaryWriter.Write(glogUpload.LocationAccuracy);
            _binaryWriter.Write(glogUpload.LocationAltitude);
            _binaryWriter.Write(glogUpload.LocationLatitude);
            _binaryWriter.Write(glogUpload.LocationLongitude);
            _binaryWriter.Write(payload.Length);
            _binaryWriter.Write(payload);
            _binaryWriter.Write(Encoding.ASCII.GetBytes(_md5Algorithm.ComputeMagicNumber(_binaryWriter.FullByteBuffer())));
        }

        public byte[] FullByteBuffer()
        {
            return _binaryWriter.FullByteBuffer();
        }
    }
}
