/*
 * Factory methods build immutable values that hold either a left or a right value, and one-sided
 * views that know only one side's type. Each factory returns a private sealed class whose IsLeft
 * and IsRight flags are fixed by that class. Reading the absent side, or either side of an empty
 * view, throws InvalidOperationException. ToR narrows the two-typed form to a right-only view: it
 * keeps the value when it is right and gives a valueless view when it is left. Callers should
 * check IsLeft or IsRight before reading L or R.
 */
using System;

namespace Velvivio.Toolkit {
    public static class Either {
        /// <summary>
        /// TR cannot be inferred from the argument, so both type arguments must be written out;
        /// Either.Left(x) with inference picks the one-sided overload below.
        /// </summary>
        public static IEither<TL, TR> Left<TL, TR>(TL value) {
            return new LeftImpl<TL, TR>(value);
        }

        public static IEither<TL, TR> Right<TL, TR>(TR value) {
            return new RightImpl<TL, TR>(value);
        }

        public static ILeft<TL> Left<TL>(TL value) {
            return new LeftImpl<TL>(value);
        }

        /// <summary>
        /// Gives a left-only view that reports IsRight but holds no value, so L throws.
        /// </summary>
        public static ILeft<TL> Right<TL>() {
            return new RightNoneImpl<TL>();
        }

        /// <summary>
        /// Mirror of the empty right case: IsLeft is true and R throws.
        /// </summary>
        public static IRight<TR> Left<TR>() {
            return new LeftNoneImpl<TR>();
        }

        public static IRight<TR> Right<TR>(TR value) {
            return new RightImpl<TR>(value);
        }

        private sealed class LeftImpl<TL, TR> : IEither<TL, TR> {
            public LeftImpl(TL value) {
                L = value;
            }

            public bool IsLeft => true;
            public bool IsRight => false;

            public TL L { get; }

            public TR R => throw new InvalidOperationException();
            /// <summary>
            /// A left value becomes a valueless right-only view, so IsLeft stays true and R still
            /// throws.
            /// </summary>
            public IRight<TR> ToR() {
                return new LeftNoneImpl<TR>();
            }
        }

        private sealed class RightImpl<TL, TR> : IEither<TL, TR> {
            public RightImpl(TR value) {
                R = value;
            }

            public bool IsLeft => false;
            public bool IsRight => true;

            public TL L => throw new InvalidOperationException();

            public TR R { get; }

            /// <summary>
            /// The right value is carried over into the right-only view.
            /// </summary>
            public IRight<TR> ToR() {
                return new RightImpl<TR>(R);
            }
        }

        private sealed class LeftImpl<TL> : ILeft<TL> {
            public LeftImpl(TL value) {
                L = value;
            }

            public bool IsLeft => true;
            public bool IsRight => false;

            public TL L { get; }
        }

        private sealed class RightNoneImpl<TL> : ILeft<TL> {
            public bool IsLeft => false;
            public bool IsRight => true;

            public TL L => throw new InvalidOperationException();
        }

        private sealed class RightImpl<TR> : IRight<TR> {
            public RightImpl(TR value) {
                R = value;
            }

            public bool IsLeft => false;
            public bool IsRight => true;

            public TR R { get; }
        }

        private sealed class LeftNoneImpl<TR> : IRight<TR> {
            public bool IsLeft => true;
            public bool IsRight => false;

            public TR R => throw new InvalidOperationException();
        }
    }
}
