// Stand-in for CommonLibrary.Exceptions' railway-style Result, written from the calls the GroundSchool library makes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonLibrary.Exceptions
{
    public class Result
    {
        protected Result(bool isSuccess, string error)
        {
            IsSuccess = isSuccess;
            Error = error;
        }

        public bool IsSuccess { get; }
        public bool IsFailure => !IsSuccess;
        public string Error { get; }

        public static Result Ok() => new Result(true, null);
        public static Result<T> Ok<T>(T value) => new Result<T>(true, null, value);
        public static Result Fail(string error) => new Result(false, error);
        public static Result<T> Fail<T>(string error) => new Result<T>(false, error, default(T));

        public static Result Combine(params Result[] results) => Combine((IEnumerable<Result>)results);

        public static Result Combine(IEnumerable<Result> results)
        {
            var errors = results.Where(r => r.IsFailure).Select(r => r.Error).ToList();
            return errors.Count == 0 ? Ok() : Fail(string.Join("; ", errors));
        }

        public Result OnSuccess(Action action)
        {
            if (IsSuccess)
            {
                action();
            }
            return this;
        }

        public Result OnSuccess(Func<Result> func) => IsSuccess ? func() : this;

        public Result<T> OnSuccess<T>(Func<Result<T>> func) => IsSuccess ? func() : Fail<T>(Error);

        public Result OnBoth(Action action)
        {
            action();
            return this;
        }

        public Result Ensure(Func<bool> predicate, string errorMessage)
        {
            if (IsSuccess && !predicate())
            {
                return Fail(errorMessage);
            }
            return this;
        }
    }

    public class Result<T> : Result
    {
        private readonly T value;

        internal Result(bool isSuccess, string error, T value) : base(isSuccess, error)
        {
            this.value = value;
        }

        public T Value
        {
            get
            {
                if (IsFailure)
                {
                    throw new InvalidOperationException("A failed result has no value: " + Error);
                }
                return value;
            }
        }

        public Result<T> OnSuccess(Action<T> action)
        {
            if (IsSuccess)
            {
                action(value);
            }
            return this;
        }

        public Result OnSuccess(Func<T, Result> func) => IsSuccess ? func(value) : this;

        public Result<K> OnSuccess<K>(Func<T, Result<K>> func) => IsSuccess ? func(value) : Fail<K>(Error);
    }
}
