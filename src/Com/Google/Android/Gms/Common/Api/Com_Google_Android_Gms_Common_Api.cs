/*
 * Mirrors Java result types: results expose a status, and callbacks receive one Result subtype.
 */
using jni;
using UnityEngine;

namespace Com.Google.Android.Gms.Common.Api {
    public interface Result {
        Status getStatus();
    }

    public interface ResultCallback<R> where R : Result {
        void onResult(R arg_Result_1);
    }
}
