/// <summary>
/// Holds one key with two string values. TryGetValues returns both values and true only when the
/// given key equals the stored key under ordinal string comparison; otherwise it returns two empty
/// strings and false.
/// </summary>
internal sealed class KeyedValuePair
{
    private readonly string _key;
    private readonly string _firstValue;
    private readonly string _secondValue;

    public KeyedValuePair(string key, string firstValue, string secondValue)
    {
        _key = key;
        _firstValue = firstValue;
        _secondValue = secondValue;
    }

    public bool TryGetValues(string key, out string firstValue, out string secondValue)
    {
        if (_key == key)
        {
            firstValue = _firstValue;
            secondValue = _secondValue;
            return true;
        }

        firstValue = "";
        secondValue = "";
        return false;
    }
}
