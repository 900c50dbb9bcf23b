/*
 * Contract that turns a payload's bytes into a magic-number string.
 */
namespace DataModel.Interfaces
{
  public interface IMd5Algorithm
  {
    string ComputeMagicNumber(byte[] payload);
  }
}
