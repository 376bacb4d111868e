// Stand-in for Cysharp's UniTask and for DOTween: tasks whose continuations, yields, delays and
// tweens run inside the frame loop, on its thread and in frame time.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(UniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        internal readonly Task task;
        internal UniTask(Task task) { this.task = task; }
        public TaskAwaiter GetAwaiter() => (task ?? Task.CompletedTask).GetAwaiter();

        public void Forget() => UniTaskScheduler.Observe(task);

        public async UniTask<bool> SuppressCancellationThrow()
        {
            try { await (task ?? Task.CompletedTask); return false; }
            catch (OperationCanceledException) { return true; }
        }

        static Task Wait(Action<TaskCompletionSource<bool>> add, CancellationToken token = default)
        {
            var tcs = new TaskCompletionSource<bool>();
            add(tcs);
            if (token.CanBeCanceled) token.Register(() => tcs.TrySetCanceled(token));
            return tcs.Task;
        }

        /// <summary>Resumes in the next frame.</summary>
        public static UniTask Yield() => new UniTask(Wait(t => Engine.yields.Add((t, Engine.frameCount))));

        /// <summary>Resumes once that much frame time has passed.</summary>
        public static UniTask Delay(int millisecondsDelay, CancellationToken cancellationToken = default) =>
            new UniTask(Wait(t => Engine.delays.Add((t, Engine.now + millisecondsDelay / 1000.0)), cancellationToken));

        /// <summary>
        /// The span is cut to whole milliseconds before the frame-time wait, so 2.9 ms waits only 2
        /// ms; UniTask's own TimeSpan overload keeps the fraction.
        /// </summary>
        public static UniTask Delay(TimeSpan delayTimeSpan, CancellationToken cancellationToken = default) =>
            Delay((int)delayTimeSpan.TotalMilliseconds, cancellationToken);

        /// <summary>Checked once a frame.</summary>
        public static UniTask WaitUntil(Func<bool> predicate) => new UniTask(Wait(t => Engine.waits.Add((t, predicate))));

        public static UnityEngine.Events.UnityAction UnityAction(Func<UniTaskVoid> asyncAction) => () => asyncAction();
    }

    [AsyncMethodBuilder(typeof(UniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        internal readonly Task<T> task;
        internal UniTask(Task<T> task) { this.task = task; }
        public TaskAwaiter<T> GetAwaiter() => task.GetAwaiter();
        public void Forget() => UniTaskScheduler.Observe(task);
    }

    [AsyncMethodBuilder(typeof(UniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }

    internal static class UniTaskScheduler
    {
        /// <summary>Logs a fault as Unity's UniTask does; a cancellation is not a fault.</summary>
        internal static void Report(Exception e)
        {
            if (!(e is OperationCanceledException)) Debug.LogException(e);
        }

        internal static void Observe(Task task)
        {
            if (task == null) return;
            if (task.IsCompleted) { if (task.IsFaulted) Report(task.Exception.InnerException); }
            else task.ContinueWith(t => Report(t.Exception.InnerException), TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
        }
    }

    public struct UniTaskMethodBuilder
    {
        AsyncTaskMethodBuilder builder;
        public static UniTaskMethodBuilder Create() => new UniTaskMethodBuilder { builder = AsyncTaskMethodBuilder.Create() };
        public UniTask Task => new UniTask(builder.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => builder.SetStateMachine(stateMachine);
        public void SetResult() => builder.SetResult();
        public void SetException(Exception exception) => builder.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct UniTaskMethodBuilder<T>
    {
        AsyncTaskMethodBuilder<T> builder;
        public static UniTaskMethodBuilder<T> Create() => new UniTaskMethodBuilder<T> { builder = AsyncTaskMethodBuilder<T>.Create() };
        public UniTask<T> Task => new UniTask<T>(builder.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => builder.SetStateMachine(stateMachine);
        public void SetResult(T result) => builder.SetResult(result);
        public void SetException(Exception exception) => builder.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    /// <summary>A fire-and-forget method: its fault is logged.</summary>
    public struct UniTaskVoidMethodBuilder
    {
        AsyncTaskMethodBuilder builder;
        public static UniTaskVoidMethodBuilder Create() => new UniTaskVoidMethodBuilder { builder = AsyncTaskMethodBuilder.Create() };
        public UniTaskVoid Task => default;
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => builder.SetStateMachine(stateMachine);
        public void SetResult() => builder.SetResult();
        public void SetException(Exception exception) => UniTaskScheduler.Report(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public static class UnityAsyncExtensions
    {
        public static UniTask ToUniTask(this AsyncOperation operation) => new UniTask(operation.tcs.Task);
        public static TaskAwaiter GetAwaiter(this AsyncOperation operation) => ((Task)operation.tcs.Task).GetAwaiter();
        public static TaskAwaiter GetAwaiter(this Tween tween) => ((Task)tween.tcs.Task).GetAwaiter();
        public static CancellationToken GetCancellationTokenOnDestroy(this MonoBehaviour behaviour) => behaviour.DestroyToken;
    }
}

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class Tween
    {
        internal readonly TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
    }

    /// <summary>Moves a value from where it is at its first step to its end value, easing out.</summary>
    public class Tweener : Tween
    {
        internal DOGetter<float> getter;
        internal DOSetter<float> setter;
        internal float from, to, duration, elapsed;
        internal bool started;

        internal bool Step(float dt)
        {
            if (!started) { from = getter(); started = true; }
            elapsed += dt;
            float t = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
            // The ease is fixed to out-quad, 1 − (1 − t)², which is DOTween's default ease, and
            // this stub has no way to choose another. At t = 0.5 the value has covered 0.75 of the
            // way from its start to its end value.
            setter(from + (to - from) * (1 - (1 - t) * (1 - t)));
            return t >= 1;
        }
    }

    public static class DOTween
    {
        internal static readonly System.Collections.Generic.List<Tweener> tweens = new System.Collections.Generic.List<Tweener>();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var t = new Tweener { getter = getter, setter = setter, to = endValue, duration = duration };
            tweens.Add(t);
            return t;
        }

        internal static void Step(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                bool done;
                try { done = t.Step(dt); }
                catch (Exception e) { Debug.LogException(e); done = true; }
                if (!done) continue;
                tweens.Remove(t);
                t.tcs.TrySetResult(true);
            }
        }
    }
}
