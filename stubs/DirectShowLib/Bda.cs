// Stand-in for the DirectShow BDA (digital TV) interop: tuning a network provider through a tune
// request whose locator holds the carrier frequency, and which for DVB holds the ONID, TSID and SID.

namespace DirectShowLib.BDA
{
    public interface ILocator
    {
        int get_CarrierFrequency(out int frequency);
        int put_CarrierFrequency(int frequency);
    }

    public interface ITuneRequest
    {
        int get_Locator(out ILocator locator);
        int put_Locator(ILocator locator);
    }

    public interface IDVBTuneRequest : ITuneRequest
    {
        int put_ONID(int onid);
        int put_TSID(int tsid);
        int put_SID(int sid);
    }

    public interface ITuner
    {
        int get_TuneRequest(out ITuneRequest tuneRequest);
        int put_TuneRequest(ITuneRequest tuneRequest);
    }
}
