using DataModel.Enums;
using DataModel.Glog;

// ReSharper disable once CheckNamespace

namespace DataModel.Json
{
    internal static partial class JsonFactory
    {
    }
}
