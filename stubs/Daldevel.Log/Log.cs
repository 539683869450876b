// Stand-in for Daldevel.Log: the program's log; the files here only name it (as an alias of Console), calling none of its members.
namespace Daldevel.Log
{
    public static class Log
    {
    }
}
