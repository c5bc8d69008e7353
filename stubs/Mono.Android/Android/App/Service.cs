// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.App
{
    // A service: Context.StartService creates it once and hands it each intent; StopSelf destroys it.
    public abstract class Service : Context
    {
        static readonly Dictionary<Type, Service> running = new Dictionary<Type, Service>();
        int startId;

        public Notification ForegroundNotification { get; private set; }

        public abstract IBinder OnBind(Intent intent);

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        public virtual void OnDestroy()
        {
        }

        public void StartForeground(int id, Notification notification)
        {
            ForegroundNotification = notification;
        }

        public void StopForeground(bool removeNotification)
        {
            if (removeNotification)
            {
                ForegroundNotification = null;
            }
        }

        public void StopSelf()
        {
            lock (running)
            {
                if (!running.TryGetValue(GetType(), out Service service) || service != this)
                {
                    return;
                }

                running.Remove(GetType());
            }

            OnDestroy();
        }

        internal static ComponentName Start(Intent intent)
        {
            Service service;
            int id;
            lock (running)
            {
                if (!running.TryGetValue(intent.ServiceType, out service))
                {
                    service = (Service)Activator.CreateInstance(intent.ServiceType, true);
                    running[intent.ServiceType] = service;
                }

                id = ++service.startId;
            }

            service.OnStartCommand(intent, 0, id);
            return intent.Component;
        }
    }
}
