/*
 * Endpoint kinds with explicit numbers; each output kind has two alias names. Nothing is named 1
 * to 3, so casting those numbers gives unnamed values.
 */
namespace SydaRex.Util.Types
{
    public enum NortazoEndpointFactorEx
    {
        _Unknown = 0,
        NONE = _Unknown,
        _Headphone = 4,
        HEADSET_FACTOR = _Headphone,
        OutputHeadphone = _Headphone,
        _RearHp = 5,
        REARHEADPHONE_FACTOR = _RearHp,
        OutputRearheadphone = _RearHp,
        _Speaker = 6,
        SPEAKER_FACTOR = _Speaker,
        OutputSpeaker = _Speaker,

        // DioType = 1
        _DMic = 7,
		_Mic = 8,
		_RearMic = 9,
		_Linein = 10
    };
}
