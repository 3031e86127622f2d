/// <summary>
/// Opaque native handle types that Module's imports point at (HKEY and HINSTANCE are pointers to them).
/// </summary>
struct HKEY__
{
    public int unused;
}

struct HINSTANCE__
{
    public int unused;
}
