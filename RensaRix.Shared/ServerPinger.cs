using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using RensaRix.Shared;
using System.Net.NetworkInformation;

namespace RensaRix.Shared
{
    /// <summary>
    /// Measures latency, loss and jitter to one server's EndpointIp with ICMP echo requests.
    /// </summary>
    public class ServerPinger
    {

        /// <summary>
        /// Pinged server
        /// </summary>
        public VsVpnServerQL server = null;
        
        /// <summary>
        /// Number of packets that answered in the expected ms
        /// </summary>
        public int num_success;

        /// <summary>
        /// Number of packets that didn't get any reply or in time
        /// </summary>
        public int num_fail;

        /// <summary>
        /// Packet loss percentage
        /// </summary>
        public double loss;

        /// <summary>
        /// Average ping
        /// </summary>
        public long avg_ping;
        
        /// <summary>
        /// Max ping 
        /// </summary>
        public long max_ping;
        
        /// <summary>
        /// Min ping
        /// </summary>
        public long min_ping;
        
        /// <summary>
        /// Standard deviation for the ping
        /// </summary>
        public double std;

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="server">Server to be pinged</param>
        public ServerPinger(VsVpnServerQL server)
        {
            this.server = server;
            // Starting values mean "nothing measured yet": infinite average and minimum, maximum
            // of -1, and 100% loss, so an unmeasured server ranks last.
            this.avg_ping = long.MaxValue;

            this.num_success = 0;
            this.num_fail = 0;

            this.max_ping = -1;
            this.min_ping = long.MaxValue;

            this.loss = 1;
        }

        /// <summary>
        /// Changes the server and resets the stas
        /// </summary>
        /// <param name="server"></param>
        public void ChangeServer(VsVpnServerQL server)
        {

            // Same reset as the constructor; keep the two in step or a changed server keeps the
            // old server's statistics.
            this.server = server;
            this.avg_ping = long.MaxValue;

            this.num_success = 0;
            this.num_fail = 0;

            this.max_ping = -1;
            this.min_ping = long.MaxValue;

            this.loss = 1;

        }

        /// <summary>
        /// Recalculates the pingstats of the server, in this pinger
        /// </summary>
        /// <param name="async">Whether to use parallel or single thread</param>
        /// <param name="iterations">How much times to test</param>
        public async Task RevaluateStats(bool async=false, int iterations= 20)
        {
            // Each ping uses a 1000 ms timeout, so a sequential run of 20 iterations can take
            // about 20 seconds, while the parallel run sends them all at once.
            List<PingReply> task_results = new List<PingReply>();

            if (async)
            {
                // Parallelized ping
                List<Task<PingReply>> tasks = new List<Task<PingReply>>();
                for (int i=0; i< iterations; i++)
                {
                    Ping p = new Ping();
                    Task<PingReply> task = p.SendPingAsync(this.server.EndpointIp, 1000);
                    tasks.Add(task);
                }

                // wait all the tasks to finish
                var task_ping_results = await Task.WhenAll(tasks.ToArray());
                // WhenAll keeps the order of the task array, though the statistics do not depend
                // on order.
                task_results = task_ping_results.ToList();
            }
            else
            {
                // Sequential
                for (int i = 0; i < iterations; i++)
                {
                    Ping p = new Ping();
                    PingReply r = await p.SendPingAsync(this.server.EndpointIp, 1000);
                    task_results.Add(r);
                }
            }

            // Counters are added to, not reset, so calling this twice without ChangeServer
            // accumulates successes and failures across runs.
            EstimatePingStats(task_results);
            return;
        }

        /// <summary>
        /// Calculates the stats, using the replies
        /// </summary>
        /// <param name="replies">Replies</param>
        private void EstimatePingStats(List<PingReply> replies)
        {
            long sum = 0;
            int run_success = 0;
            foreach( PingReply reply in replies)
            {
                if (reply.Status == IPStatus.Success)
                {
                    this.num_success += 1;
                    run_success += 1;

                    // averages & sums updates
                    sum += reply.RoundtripTime;

                    // max_ping update
                    if (reply.RoundtripTime > this.max_ping)
                    {
                        this.max_ping = reply.RoundtripTime;
                    }
                    // min_ping update
                    if (reply.RoundtripTime < this.min_ping)
                    {
                        this.min_ping = reply.RoundtripTime;
                    }
                }
                else
                {
                    this.num_fail += 1;
                }
            }

            // Loss divides the accumulated failures by all accumulated replies; with 20
            // replies and 5 failures it is 0.25. With no replies at all it divides zero by zero
            // and gives NaN.
            this.loss = (double)this.num_fail / (this.num_success + this.num_fail);


            double t_std = 0;
            if (run_success>0)
            {
                // Integer division: replies of 10, 11 and 12 ms give 33/3 = 11, and 10 and 11 ms
                // give 10, not 10.5.
                this.avg_ping = sum / run_success;
                

                foreach (PingReply reply in replies)
                {
                    if (reply.Status == IPStatus.Success)
                    {
                        // Deviation uses the truncated integer average, so it differs slightly
                        // from the exact sample deviation.
                        t_std += ((reply.RoundtripTime - this.avg_ping) * (reply.RoundtripTime - this.avg_ping));
                    }
                }
                // Sample standard deviation with n-1; a single success has no spread, so 0 is used
                // to avoid dividing by zero.
                if (run_success > 1)
                {
                    t_std = Math.Sqrt(t_std / (run_success - 1));
                }
                else
                {
                    t_std = 0;
                }
            }
            else
            {
                t_std = 0;
            }
            this.std = t_std;
        }

        /// <summary>
        /// Overrides .ToString()
        /// </summary>
        /// <returns>String with info</returns>
        public override string ToString()
        {

            // Before any success this prints long.MaxValue for the average and minimum and -1 for
            // the maximum.
            return String.Format("{0}: average ping {1} ms, Loss {2}% ({3} ok - {4} loss), [{5}-{6}]ms with {7} std",
                server,
                avg_ping, loss * 100, num_success, num_fail,
                min_ping, max_ping, std);
        }
    }
}
