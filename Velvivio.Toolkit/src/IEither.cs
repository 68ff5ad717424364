/*
 * Either shape holding a left or right value with flags. The out variance lets an IEither of
 * derived types be used where base types are expected.
 */
namespace Velvivio.Toolkit
{
    public interface IEither<out TL, out TR>
    {
        bool IsLeft { get; }
        bool IsRight { get; }
        TL L { get; }
        TR R { get; }
        IRight<TR> ToR();
    }

    public interface ILeft<out TL>
    {
        bool IsLeft { get; }
        bool IsRight { get; }
        TL L { get; }
    }

    public interface IRight<out TR>
    {
        bool IsLeft { get; }
        bool IsRight { get; }
        TR R { get; }
    }
}
