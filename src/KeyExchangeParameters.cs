/// <summary>
/// Handles an incoming message by reading eleven values in sequence from the stream and storing
/// them together as one ExchangeValues, which Parameters then returns.
/// </summary>
internal sealed class KeyExchangeParameters : MessageHandler
{
    private ExchangeValues parameters;

    public KeyExchangeParameters()
    {
    }

    public ExchangeValues Parameters()
    {
        return parameters;
    }

    private void SetParameters(ExchangeValues value)
    {
        parameters = value;
    }

    public override void Process(BufferStream stream)
    {
        // C# evaluates arguments left to right, so the order of values in the stream fixes each
        // constructor position.
        SetParameters(new ExchangeValues(stream.StNDJzfN2SgQW1KWXXIFJpA(), stream.StNDJzfN2SgQW1KWXXIFJpA(), stream.StNDJzfN2SgQW1KWXXIFJpA(), stream.StNDJzfN2SgQW1KWXXIFJpA(), stream.StNDJzfN2SgQW1KWXXIFJpA(), stream.StNDJzfN2SgQW1KWXXIFJpA(), stream.StNDJzfN2SgQW1KWXXIFJpA(), stream.StNDJzfN2SgQW1KWXXIFJpA(), stream.StNDJzfN2SgQW1KWXXIFJpA(), stream.StNDJzfN2SgQW1KWXXIFJpA(), stream.StNDJzfN2SgQW1KWXXIFJpA()));
    }
}
