/// <summary>
/// Pool singleton of reusable TSpark objects; Die returns sparks here.
/// </summary>
public class TSparkPool : TPool<TSpark> { }
