/*
 * Parses an incoming message with code 60 into a name, an instruction, a language tag and a list
 * of prompts, each carrying an echo flag, and exposes them through getters whose setters are
 * private.
 */
using System.Collections.Generic;
using System.Text;

[SshMessage("SSH_MSG_USERAUTH_INFO_REQUEST", 60)]
internal sealed class UserAuthInfoRequest : EncoderBase
{
    private string name;
    private string instruction;
    private string languageTag;
    private IEnumerable<OutputEntry> prompts;

    public UserAuthInfoRequest()
    {
    }

    protected override void ReadPayload()
    {
        SetName(ReadString(System.Text.Encoding.UTF8));
        SetInstruction(ReadString(System.Text.Encoding.UTF8));
        // The language tag is decoded as ASCII, while the name, instruction and prompts are
        // decoded as UTF-8.
        SetLanguageTag(ReadString(CoderBase.AsciiEncoding));
        uint num = ReadUInt32();
        List<OutputEntry> list = new List<OutputEntry>();
        // The count comes from the wire as a uint; each prompt is a string followed by a boolean
        // echo flag, and entries get their zero-based position as index.
        for (int i = 0; i < num; i++)
        {
            string prompt = ReadString(System.Text.Encoding.UTF8);
            bool echo = ReadBool();
            list.Add(new OutputEntry(i, echo, prompt));
        }
        SetPrompts(list);
    }

    /// <summary>
    /// Dispatches this message to the visitor's inc method.
    /// </summary>
    internal override void WriteChunk(MessageVisitor visitor) { visitor.inc(this); }

    public string GetName() { return this.name; }
    private void SetName(string value) { this.name = value; }

    public string GetInstruction() { return this.instruction; }
    private void SetInstruction(string value) { this.instruction = value; }

    public string GetLanguageTag() { return this.languageTag; }
    private void SetLanguageTag(string value) { this.languageTag = value; }

    public IEnumerable<OutputEntry> GetPrompts() { return this.prompts; }
    private void SetPrompts(IEnumerable<OutputEntry> value) { this.prompts = value; }
}
