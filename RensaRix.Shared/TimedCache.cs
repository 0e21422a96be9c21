using System;

using RensaRix.Shared;

namespace RensaRix.Shared
{
    /// <summary>
    /// Holds one value that reads as default(T) once expiry_period has passed since creation.
    /// </summary>
    public class TimedCache<T>
    {
        
        /// <summary>
        /// Creation date
        /// </summary>
        private DateTime creation_time;

        /// <summary>
        /// Data to store
        /// </summary>
        private T data;

        /// <summary>
        /// Period of time to be validated
        /// </summary>
        private TimeSpan expiry_period;

        /// <summary>
        /// Stored data getter
        /// </summary>
        public T Data
        {
            get
            {
                // After expiry the getter returns default(T), which callers cannot tell apart from
                // a stored default; call IsExpired to distinguish them.
                if (this.IsExpired())
                {
                    return default(T);
                }
                else
                {
                    return this.data;
                }
            }
        }
        
        /// <summary>
        /// Constructs a one-checked-variable
        /// </summary>
        /// <param name="data">Data to store</param>
        /// <param name="expiry_period">Period of time client to be validated</param>
        public TimedCache(T data, TimeSpan expiry_period) {
            this.data = data;

            // Check for default(T)
            if (data !=null)
            {
                // DateTime.Now is local time, so clock or daylight-saving changes can shorten or
                // lengthen the lifetime.
                this.creation_time = DateTime.Now;
            }
            else
            {
                this.creation_time = new DateTime(1970, 1, 1, 1, 1, 1);
            }
            this.expiry_period = expiry_period;
        }

        /// <summary>
        /// Returns if the entry is expired
        /// </summary>
        /// <returns>true if expired</returns>
        public bool IsExpired()
        {
            // Strictly greater, so at the exact expiry instant the entry still counts as valid. A
            // very large period can make Add throw ArgumentOutOfRangeException.
            return DateTime.Now > creation_time.Add(this.expiry_period);
        }

        /// <summary>
        /// Sets the session already used (expired)
        /// </summary>
        public void Obsolete()
        {
            // Setting the same far-past time forces expiry; the stored data is not released.
            this.creation_time = new DateTime(1970, 1, 1, 1, 1, 1);
        }
    }
}
