namespace SydaRex.Util.Types
{
    public enum NortazoEndpointFactorEx
    {
        _Unknown = 0,
        _Headphone = 4,
        _RearHp = 5,
        _Speaker = 6,

        // DioType = 1
        _DMic = 7,
		_Mic = 8,
		_RearMic = 9,
		_Linein = 10
    };
}
