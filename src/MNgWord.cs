/// <summary>
/// Plain data holder with string id and ng_word fields.
/// </summary>
public class MNgWord
{
    public string id;
    public string ng_word;
}
