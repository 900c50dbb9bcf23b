using System.IO;
using DataModel;
using EldaDor.Models;
using EldaDor.PlatformInterfaces;

namespace EldaDor.Services
{
    /// <summary>
    /// The files kept per record in the data folder: the raw payload, the .glog export and the
    /// summary text, each named by the record's GuidD.
    /// </summary>
    public class Datafile
    {
        private const string NdefExtension = ".ndef";
        private const string GlogExtension = ".glog";
        private const string SummaryExtension = ".txt";

        private readonly IFileHelper _fileHelper;

        public Datafile(IFileHelper fileHelper)
        {
            _fileHelper = fileHelper;
        }

        public void WriteNdefFile(string guidD, byte[] ndefPayload)
        {
            _fileHelper.WriteAllBytes(FilePath(guidD, NdefExtension), ndefPayload);
        }

        public byte[] GetPayload(string guidD)
        {
            return _fileHelper.ReadAllBytes(FilePath(guidD, NdefExtension));
        }

        /// <summary>
        /// Writes the reading as its JSON file with the record's location added and returns the
        /// file's path.
        /// </summary>
        public string BuildGlogFile(SensorType sensorType, string guidD, GeoLocationData? geoLocation)
        {
            var glogSensorModel = new GlogSensorModel(sensorType, GetPayload(guidD));
            glogSensorModel.AddLocation(geoLocation);

            var path = FilePath(guidD, GlogExtension);
            _fileHelper.WriteAllText(path, glogSensorModel.JsonString);
            return path;
        }

        public string BuildGlogSummaryFile(string[] itemStrings, string guidD)
        {
            var path = FilePath(guidD, SummaryExtension);
            _fileHelper.WriteAllLines(path, itemStrings);
            return path;
        }

        public void DeleteAllFiles(string guidD)
        {
            _fileHelper.FileDelete(FilePath(guidD, NdefExtension));
            _fileHelper.FileDelete(FilePath(guidD, GlogExtension));
            _fileHelper.FileDelete(FilePath(guidD, SummaryExtension));
        }

        private string FilePath(string guidD, string extension)
        {
            return Path.Combine(_fileHelper.GetDataFolderPath(), guidD + extension);
        }
    }
}
