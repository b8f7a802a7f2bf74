/*
 * Represents an operation outcome as success or failure with an error text, with generic forms
 * that add a value and a typed error. Instances come from the static Ok and Failure factories,
 * because the constructors are not public.
 */
using System;

namespace CALBEREL.Atlas.VDir
{
    [Serializable]
    public class VDResult
    {
        public bool IsSuccess { get; }

        public string Error { get; }

        public bool IsFailure => !IsSuccess;

        protected VDResult(bool isSuccess, string error)
        {
            // A success must carry exactly string.Empty as its error and a failure anything else;
            // a null error passes for a failure but throws for a success.
            if (isSuccess && error != string.Empty)
            {
                throw new InvalidOperationException();
            }

            if (!isSuccess && error == string.Empty)
            {
                throw new InvalidOperationException();
            }

            IsSuccess = isSuccess;
            Error = error;
        }

        public static VDResult Failure(string message)
        {
            return new VDResult(false, message);
        }

        public static VDResult<T> Failure<T>(string message)
        {
            return new VDResult<T>(default(T), false, message);
        }

        public static VDResult<T, TError> Failure<T, TError>(TError error, string errorMsg = VDResult.DefaultErrorMsg)
        {
            return new VDResult<T, TError>(default(T), false, error, errorMsg);

        }

        public static VDResult Ok()
        {
            return new VDResult(true, string.Empty);
        }

        public static VDResult<T> Ok<T>(T value)
        {
            return new VDResult<T>(value, true, string.Empty);
        }

        public static VDResult<T, TError> Ok<T, TError>(T value)
        {
            return new VDResult<T, TError>(value, true, default(TError), string.Empty);
        }

        /// <summary>
        /// Returns the first failing result itself, keeping its error text, or Ok when every result
        /// succeeds or the array is empty.
        /// </summary>
        public static VDResult Combine(params VDResult[] results)
        {
            foreach (var result in results)
            {
                if (result.IsFailure)
                    return result;
            }

            return Ok();
        }


        public const string DefaultErrorMsg = "error";
    }

    [Serializable]
    public class VDResult<T> : VDResult
    {
        private readonly T _value;
        public T Value
        {
            get
            {
                // Reading the value of a failure throws, so callers check IsSuccess first.
                if (!IsSuccess)
                {
                    throw new InvalidOperationException();
                }

                return _value;
            }
        }

        protected internal VDResult(T value, bool isSuccess, string error)
            : base(isSuccess, error)
        {
            _value = value;
        }
    }

    [Serializable]
    public class VDResult<T, TError> : VDResult<T>
    {
        /// <summary>
        /// Hides the string Error. Through this type it yields the TError; through a VDResult
        /// reference it still yields the message, which is errorMsg for a failure and empty for a
        /// success.
        /// </summary>
        public new TError Error { get; }

        protected internal VDResult(T value, bool isSuccess, TError error, string errorMsg = VDResult.DefaultErrorMsg)
            : base(value, isSuccess, isSuccess ? string.Empty : errorMsg)
        {
            Error = error;
        }
    }

    [Serializable]
    public class VDResultError
    {
        public string Type { get; set; }
        public string Title { get; set; }
        public string Details { get; set; }

        public VDResultError() { }
    }
}
