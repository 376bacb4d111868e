// Stand-in for QFramework: architectures holding models and systems, and typed events delivered in
// registration order.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace QFramework
{
    public interface IBelongToArchitecture
    {
        IArchitecture GetArchitecture();
    }

    public interface ICanSetArchitecture
    {
        void SetArchitecture(IArchitecture architecture);
    }

    public interface ICanInit
    {
        bool Initialized { get; set; }
        void Init();
        void Deinit();
    }

    public interface IController : IBelongToArchitecture
    {
    }

    public interface ISystem : IBelongToArchitecture, ICanSetArchitecture, ICanInit
    {
    }

    public interface IModel : IBelongToArchitecture, ICanSetArchitecture, ICanInit
    {
    }

    public interface IArchitecture
    {
        void RegisterSystem<T>(T system) where T : ISystem;
        void RegisterModel<T>(T model) where T : IModel;
        T GetSystem<T>() where T : class, ISystem;
        T GetModel<T>() where T : class, IModel;
        void SendEvent<T>(T e);
        IUnRegister RegisterEvent<T>(Action<T> onEvent);
        void UnRegisterEvent<T>(Action<T> onEvent);
        void Deinit();
    }

    public interface IUnRegister
    {
        void UnRegister();
    }

    /// <summary>What systems and models share: their architecture and their init.</summary>
    public abstract class ArchitecturePart
    {
        IArchitecture architecture;
        public bool Initialized { get; set; }
        public IArchitecture GetArchitecture() => architecture;
        public void SetArchitecture(IArchitecture value) => architecture = value;
        public void Init() => OnInit();
        public void Deinit() => OnDeinit();
        protected abstract void OnInit();
        protected virtual void OnDeinit() { }
    }

    public abstract class AbstractSystem : ArchitecturePart, ISystem
    {
    }

    public abstract class AbstractModel : ArchitecturePart, IModel
    {
    }

    internal static class ArchitectureRegistry
    {
        internal static readonly List<IArchitecture> live = new List<IArchitecture>();
        internal static void DeinitAll() { foreach (var a in live.ToArray()) a.Deinit(); }
    }

    /// <summary>Interface creates and initialises the architecture on first use: models first, then
    /// systems in registration order. Deinit undoes what it initialised and drops it.</summary>
    public abstract class Architecture<T> : IArchitecture where T : Architecture<T>, new()
    {
        static T instance;
        readonly Dictionary<Type, object> container = new Dictionary<Type, object>();
        readonly List<ICanInit> models = new List<ICanInit>(), systems = new List<ICanInit>(), initialised = new List<ICanInit>();
        readonly Dictionary<Type, Delegate> events = new Dictionary<Type, Delegate>();
        bool ready;

        public static IArchitecture Interface
        {
            get
            {
                if (instance != null) return instance;
                instance = new T();
                ArchitectureRegistry.live.Add(instance);
                instance.Init();
                foreach (var m in instance.models) instance.Initialise(m);
                foreach (var s in instance.systems) instance.Initialise(s);
                instance.ready = true;
                return instance;
            }
        }

        protected abstract void Init();

        void Initialise(ICanInit item)
        {
            if (item.Initialized) return;
            item.Init();
            item.Initialized = true;
            initialised.Add(item);
        }

        public void RegisterSystem<TSystem>(TSystem system) where TSystem : ISystem
        {
            system.SetArchitecture(this);
            container[typeof(TSystem)] = system;
            if (ready) Initialise(system);
            else systems.Add(system);
        }

        public void RegisterModel<TModel>(TModel model) where TModel : IModel
        {
            model.SetArchitecture(this);
            container[typeof(TModel)] = model;
            if (ready) Initialise(model);
            else models.Add(model);
        }

        public TSystem GetSystem<TSystem>() where TSystem : class, ISystem => container.TryGetValue(typeof(TSystem), out var s) ? (TSystem)s : null;
        public TModel GetModel<TModel>() where TModel : class, IModel => container.TryGetValue(typeof(TModel), out var m) ? (TModel)m : null;

        public void Deinit()
        {
            foreach (var item in initialised.Where(i => i is ISystem).Concat(initialised.Where(i => i is IModel)).ToList())
            {
                item.Deinit();
                item.Initialized = false;
            }
            initialised.Clear();
            events.Clear();
            ArchitectureRegistry.live.Remove(this);
            if (instance == this) instance = null;
        }

        public void SendEvent<TEvent>(TEvent e)
        {
            if (events.TryGetValue(typeof(TEvent), out var d)) ((Action<TEvent>)d)(e);
        }

        public IUnRegister RegisterEvent<TEvent>(Action<TEvent> onEvent)
        {
            events[typeof(TEvent)] = Delegate.Combine(events.GetValueOrDefault(typeof(TEvent)), onEvent);
            return new CustomUnRegister(() => UnRegisterEvent(onEvent));
        }

        public void UnRegisterEvent<TEvent>(Action<TEvent> onEvent)
        {
            if (events.TryGetValue(typeof(TEvent), out var d)) events[typeof(TEvent)] = Delegate.Remove(d, onEvent);
        }
    }

    public class CustomUnRegister : IUnRegister
    {
        readonly Action onUnRegister;
        public CustomUnRegister(Action onUnRegister) { this.onUnRegister = onUnRegister; }
        public void UnRegister() => onUnRegister();
    }

    /// <summary>Unregisters its events when its GameObject is destroyed.</summary>
    public class UnRegisterOnDestroyTrigger : MonoBehaviour
    {
        internal readonly List<IUnRegister> unRegisters = new List<IUnRegister>();

        void OnDestroy()
        {
            foreach (var u in unRegisters) u.UnRegister();
        }
    }

    public static class ArchitectureExtensions
    {
        public static T GetSystem<T>(this IBelongToArchitecture self) where T : class, ISystem => self.GetArchitecture().GetSystem<T>();
        public static T GetModel<T>(this IBelongToArchitecture self) where T : class, IModel => self.GetArchitecture().GetModel<T>();
        public static void SendEvent<T>(this IBelongToArchitecture self) where T : new() => self.GetArchitecture().SendEvent(new T());
        public static void SendEvent<T>(this IBelongToArchitecture self, T e) => self.GetArchitecture().SendEvent(e);
        public static IUnRegister RegisterEvent<T>(this IBelongToArchitecture self, Action<T> onEvent) => self.GetArchitecture().RegisterEvent(onEvent);
        public static void UnRegisterEvent<T>(this IBelongToArchitecture self, Action<T> onEvent) => self.GetArchitecture().UnRegisterEvent(onEvent);

        public static IUnRegister UnRegisterWhenGameObjectDestroyed(this IUnRegister self, GameObject gameObject)
        {
            var trigger = gameObject.GetComponent<UnRegisterOnDestroyTrigger>() ?? gameObject.AddComponent<UnRegisterOnDestroyTrigger>();
            trigger.unRegisters.Add(self);
            return self;
        }
    }
}
