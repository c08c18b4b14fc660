// Part of the plain Unity engine stand-in: UnityEngine.Assertions (the scripts import the namespace and call nothing in it).
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
