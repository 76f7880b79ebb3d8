// Stand-in for UniRx (not served by a package registry): the reactive property, Skip and the
// disposable collection hand on to System.Reactive; ObjectPool keeps pooled components, active
// while rented and inactive while returned.
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using UnityEngine;

namespace UniRx
{
    /// <summary>
    /// Sends the current value to each new subscriber, then every change of value.
    /// </summary>
    public class ReactiveProperty<T> : IObservable<T>
    {
        readonly BehaviorSubject<T> subject;

        public ReactiveProperty(T initialValue)
        {
            subject = new BehaviorSubject<T>(initialValue);
        }

        public T Value
        {
            get { return subject.Value; }
            set
            {
                if (!EqualityComparer<T>.Default.Equals(subject.Value, value))
                {
                    subject.OnNext(value);
                }
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return subject.Subscribe(observer);
        }
    }

    public static class Observable
    {
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count)
        {
            return System.Reactive.Linq.Observable.Skip(source, count);
        }
    }

    public class CompositeDisposable
    {
        readonly System.Reactive.Disposables.CompositeDisposable disposables = new System.Reactive.Disposables.CompositeDisposable();

        public void Add(IDisposable item)
        {
            disposables.Add(item);
        }

        public void Clear()
        {
            disposables.Clear();
        }
    }
}

namespace UniRx.Toolkit
{
    public abstract class ObjectPool<T> where T : Component
    {
        readonly Queue<T> pooled = new Queue<T>();

        protected abstract T CreateInstance();

        /// <summary>
        /// A pooled instance if one is left, else a new one; either way active.
        /// </summary>
        public T Rent()
        {
            T instance = pooled.Count > 0 ? pooled.Dequeue() : CreateInstance();
            instance.gameObject.SetActive(true);
            return instance;
        }

        public void Return(T instance)
        {
            instance.gameObject.SetActive(false);
            pooled.Enqueue(instance);
        }
    }
}
