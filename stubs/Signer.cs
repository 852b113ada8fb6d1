// Stand-in for the maker's signing WebAPI, which cannot be had: it only stays running until it is killed.
static class Signer
{
    static void Main() => System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
}
