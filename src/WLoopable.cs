/// <summary>
/// A looping sound with a one-shot intro.
/// </summary>
[System.Serializable]
public class WLoopable
{
    public WSoundEffect intro = new WSoundEffect();
    public WSoundEffect loop = new WSoundEffect();
}
