using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

using RensaRix.Shared;

namespace BelneDor.Backend
{
    //helper class for creating an event holding information over a full process (such as login)
    public class PerformanceEvent
    {
        public readonly string session_id;
        public readonly string os;
        public readonly string os_version;
        public readonly string device;
        public readonly string app_version;
        public readonly bool user_input;
        public readonly AccountFeatures features;
        public List<PerformanceCheckPoint> checkpoints;
        public DateTime date;

        //create a new PerformanceEvent with static parameters
        public PerformanceEvent(bool user_input, AccountFeatures features)
        {
            DateTime now = DateTime.Now;
            // Keeps only the calendar day; time of day is dropped, so events on the same day share
            // the same date.
            date = new DateTime(now.Year, now.Month, now.Day);
            os = Platform.Name;
            os_version = System.Environment.OSVersion.VersionString;
            // Device is the stored user GUID setting, not a hardware identifier.
            device = Properties.Settings.Default.UserGUID;
            Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            string app_version = String.Format("{0}.{1}.{2}.{3}", v.Major, v.Minor, v.Build, v.Revision);
            this.app_version = app_version;
            this.user_input = user_input;
            this.features = features;
            checkpoints = new List<PerformanceCheckPoint>();
        }

        //format data for logging
        public override string ToString()
        {
            // One header line then one tab-indented line per recorded checkpoint; information is
            // written as JSON. features is formatted through its ToString.
            string s = string.Format("{0} stages | {1} | {2} - {3} - {4} | app {5} | triggered by user {6} | unlocked features {7}" + "\n",
                checkpoints.Count, date.ToString("MMM-dd-yyyy"), os, os_version, device, app_version, user_input, features);
            foreach (PerformanceCheckPoint checkpoint in checkpoints)
            {
                s += string.Format("\tstage {0}, successful stage {1}, time in stage {2}ms, information: {3}" + "\n",
                    checkpoint.stage_name, checkpoint.IsStageSuccessful(), checkpoint.GetTime(), JsonConvert.SerializeObject(checkpoint.information));
            }
            return s;
        }

        //sum up total time spent in different stages
        public double TotalTime()
        {
            // Sums only finished checkpoints; nested stages are each counted, so a parent and its
            // child stages overlap and the total can exceed wall time.
            double total = 0;
            foreach (var item in checkpoints)
            {
                total += item.GetTime();
            }
            return total;
        }
    }

    //distinct logging instance
    //using the same instance from multiple locations might cause undefined behavior
    //automatically keeps track of duplicate runs
    public class PerformanceLogger
    {
        //the boolean signifies whether or not the measures might have been skewed (i.e one run has the base recording of the event rewritten)
        ConcurrentDictionary<string, PerformanceEvent> runs;
        /// <summary>
        /// Per token, the stack of open stages; the top is the innermost. The key is removed once
        /// the stack empties.
        /// </summary>
        ConcurrentDictionary<string, Stack<PerformanceCheckPoint>> current_performance_checkpoints;
        /// <summary>
        /// Records whether the run's PerformanceEvent was added; start and next-stage calls index
        /// this directly and throw if the token is unknown.
        /// </summary>
        ConcurrentDictionary<string, bool> run_validity_ledger;
        private object EventCreationLock;

        /// <summary>
        /// Turns on the creation log entry outside debug mode when a netstandard.dll sits next to
        /// the executing assembly.
        /// </summary>
        private readonly bool DEBUG_PERFORMANCELOGGER = File.Exists(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + @"netstandard.dll");

        public PerformanceLogger()
        {
            runs = new ConcurrentDictionary<string, PerformanceEvent>();
            current_performance_checkpoints = new ConcurrentDictionary<string, Stack<PerformanceCheckPoint>>();
            run_validity_ledger = new ConcurrentDictionary<string, bool>();
            EventCreationLock = new object();
        }

        public override string ToString()
        {
            string return_string = "";
            foreach (string id in runs.Keys)
            {
                return_string += String.Format("{0}: {1}\n", id, runs[id]);
            }
            return return_string;
        }

        /* ----- EVENT START/STOP --- */
        //will start performance measuring a new event and return its token
        public string CreatePerformanceMeasureEvent(string event_name, bool user_input, AccountFeatures features)
        {
            // The lock makes the name search and TryAdd atomic, so two callers with the same event
            // name get distinct suffixes.
            lock (EventCreationLock)
            {
                // Tokens are the event name plus the first free number from 1, e.g. "Login (1)",
                // then "Login (2)" if that exists.
                int num_additional_requests = 1;
                {
                    while (runs.ContainsKey(String.Format("{0} ({1})", event_name, num_additional_requests)))
                    {
                        num_additional_requests += 1;
                    }
                }
                string run_name = String.Format("{0} ({1})", event_name, num_additional_requests);
                bool was_added_successfully = runs.TryAdd(run_name, new PerformanceEvent(user_input, features));
                // TryAdd fails only if the token is already in the ledger; then the entry is
                // dropped and an empty token is returned.
                if (!run_validity_ledger.TryAdd(run_name, was_added_successfully))
                {
                    run_validity_ledger[run_name] = false;
                    bool tmp;
                    run_validity_ledger.TryRemove(run_name, out tmp);
                    Global.LogEvent(GetType(), "Event of name " + event_name + ", and potential token " + run_name + " could not be added to the runs");
                }
                else if (run_validity_ledger[run_name])
                {
                    if (current_performance_checkpoints.TryAdd(run_name, new Stack<PerformanceCheckPoint>()))
                    {
                        // The event's root stage is named after the event and opened immediately,
                        // so every later stage name is prefixed with it.
                        PerformanceCheckPoint cp = new PerformanceCheckPoint(event_name);
                        current_performance_checkpoints[run_name].Push(cp);
                        cp.StartPerformanceMeasure();

                        Global.LogEvent(GetType(), "Created Performance Measure Event with name " + event_name, debug: !DEBUG_PERFORMANCELOGGER);
                        return run_name;
                    }
                    else
                    {
                        Global.LogEvent(GetType(), "Could not add performance checkpoint to event of name " + event_name + " with token " + run_name);
                    }
                }
            }
            // An empty token makes every other method a no-op, so callers can pass it on without
            // checking.
            return string.Empty;
        }

        //starts a new stage, returns new number of levels
        public int StartStage(string event_token, string stage_name)
        {
            // Returns 0 for an empty, unknown or invalid token; otherwise the new stack depth,
            // e.g. 2 for the first stage under the root.
            if (!string.IsNullOrEmpty(event_token) && runs.ContainsKey(event_token) && run_validity_ledger[event_token])
            {
                if (current_performance_checkpoints.ContainsKey(event_token))
                {
                    // Nested names accumulate the full path, e.g. "Login > Connect > Handshake".
                    stage_name = current_performance_checkpoints[event_token].Peek().stage_name + " > " + stage_name;
                }
                else
                {
                    // Recreates a stack if an earlier EndStage emptied and removed it; that new
                    // stage has no parent prefix.
                    current_performance_checkpoints[event_token] = new Stack<PerformanceCheckPoint>();
                }
                PerformanceCheckPoint checkpoint = new PerformanceCheckPoint(stage_name);
                current_performance_checkpoints[event_token].Push(checkpoint);
                checkpoint.StartPerformanceMeasure();
                return current_performance_checkpoints[event_token].Count;
            }
            return 0;
        }

        //puts a measured -time checkpoint so that you have to separate by .StartStage(..) for every stage you want to measure
        //make sure that you have a CreatePerformanceMeasureEvent before starting
        public void EndStageAndStartNext(string event_token, bool successful_termination, string stage_name)
        {
            // Requires a stack to exist; it closes the innermost stage and opens a sibling under
            // the same parent, so depth is unchanged.
            if (
                    (
                    !string.IsNullOrEmpty(event_token) &&   //event token shall be non-empty
                    runs.ContainsKey(event_token) &&        //and it has to be a real event
                    run_validity_ledger[event_token] &&     //which is valid
                    current_performance_checkpoints.ContainsKey(event_token) //and has a stack that's not empty
                    )
                 )
            {
                //remove the previously existing checkpoint
                PerformanceCheckPoint current_checkpoint = current_performance_checkpoints[event_token].Pop();
                current_checkpoint.StopPerformanceMeasure(successful_termination);
                runs[event_token].checkpoints.Add(current_checkpoint);

                //now start measuring the next checkpoint
                if (current_performance_checkpoints[event_token].Count > 0)
                {
                    // The prefix comes from the parent left after the pop; with no parent the new
                    // stage takes its bare name.
                    stage_name = current_performance_checkpoints[event_token].Peek().stage_name + " > " + stage_name;
                }
                PerformanceCheckPoint new_checkpoint = new PerformanceCheckPoint(stage_name);
                current_performance_checkpoints[event_token].Push(new_checkpoint);
                new_checkpoint.StartPerformanceMeasure();
            }
        }

        //ends the innermost stage; once no stages are left, the event_token has no checkpoints
        //make sure that you have a CreatePerformanceMeasureEvent before starting
        public void EndStage(string event_token, bool successful_termination)
        {
            // Unlike the other stage methods this does not check the validity ledger.
            if (
                    (!string.IsNullOrEmpty(event_token)) &&
                    runs.ContainsKey(event_token) &&
                    current_performance_checkpoints.ContainsKey(event_token)
                    )
            {
                //remove the previously existing checkpoint
                PerformanceCheckPoint current_checkpoint = current_performance_checkpoints[event_token].Pop();
                current_checkpoint.StopPerformanceMeasure(successful_termination);
                runs[event_token].checkpoints.Add(current_checkpoint);
                // The emptied stack is removed so ContainsKey means the run has open stages;
                // removal is retried up to five times, 100 ms apart.
                if (current_performance_checkpoints[event_token].Count == 0)
                {
                    Stack<PerformanceCheckPoint> tmp;
                    bool removed_successfully = current_performance_checkpoints.TryRemove(event_token, out tmp);
                    for (int i = 0; (!(removed_successfully) && (i < 5)); i++)
                    {
                        Thread.Sleep(100);
                        removed_successfully = current_performance_checkpoints.TryRemove(event_token, out tmp);
                    }
                }
            }
        }

        //makes sure that there are at least kept_levels stages, and then ends that many
        //so that kept_levels = 0 will end all stages
        //make sure that you have a CreatePerformanceMeasureEvent before starting
        public void EndStagesToDepth(string event_token, bool successful_termination, int kept_levels)
        {
            if (
                    (!string.IsNullOrEmpty(event_token)) &&
                    current_performance_checkpoints.ContainsKey(event_token)
                    )
            {
                // Re-checks the key each pass because EndStage removes the stack when it empties;
                // kept_levels 0 therefore ends every stage including the root.
                while (current_performance_checkpoints.ContainsKey(event_token) && current_performance_checkpoints[event_token].Count > kept_levels)
                {
                    EndStage(event_token, successful_termination);
                }
            }
        }

        //ends all remaining stages of the event
        //make sure that you have a CreatePerformanceMeasureEvent before starting
        public void EndPerformanceEvent(string event_token, bool success = false)
        {
            // Closes stages innermost first, all with the same success flag; a token without open
            // stages does nothing.
            if (
                    !string.IsNullOrEmpty(event_token)
                    )
            {
                while (current_performance_checkpoints.ContainsKey(event_token))
                {
                    //remove the previously existing checkpoint
                    PerformanceCheckPoint current_checkpoint = current_performance_checkpoints[event_token].Pop();
                    current_checkpoint.StopPerformanceMeasure(success);
                    runs[event_token].checkpoints.Add(current_checkpoint);
                    if (current_performance_checkpoints[event_token].Count == 0)
                    {
                        Stack<PerformanceCheckPoint> tmp;
                        bool removed_successfully = current_performance_checkpoints.TryRemove(event_token, out tmp);
                        for (int i = 0; (!removed_successfully) && (i < 5); i++)
                        {
                            Thread.Sleep(100);
                            removed_successfully = current_performance_checkpoints.TryRemove(event_token, out tmp);
                        }
                        // Logged because a leftover empty stack would make the next loop pass pop
                        // an empty stack.
                        if (!removed_successfully)
                        {
                            Global.LogEvent(GetType(), "Could not properly end performance event " + event_token);
                        }
                    }
                }
            }
        }

        /* /-- EVENT START/STOP --- */

        /* ----- ADD INFORMATION -- */
        //you might want to store information in a stage that will later on be of use 
        //for example, if you want to measure how many runs a certain method had (a for/while loop maybe)
        //these might also be something like "file_size", or "path"
        //however don't write too much information in variables as there might be a possibility to log too much locally
        public void RegisterInfoForStage(string event_token, string info_name, string info_JSON)
        {
            // Information goes to the innermost open stage; a repeated name overwrites the
            // previous value.
            if (
                    (!string.IsNullOrEmpty(event_token)) &&
                    current_performance_checkpoints.ContainsKey(event_token) &&
                    !string.IsNullOrEmpty(info_name)
                    )
            {
                current_performance_checkpoints[event_token].Peek().information[info_name] = info_JSON;
            }
        }

        /* /-- ADD INFORMATION -- */

        /* ----- HELPERS ---- */
        public double TotalTime(string event_token)
        {
            if (!string.IsNullOrEmpty(event_token))
            {
                // An unknown non-empty token throws from the dictionary indexer instead of
                // returning 0.
                return runs[event_token].TotalTime();
            }
            return 0;
        }

        /* ----- LOG ---- */
        public void WriteToFile(string suffix = "")
        {
            // Overwrites any file with the same suffix; the default empty suffix gives
            // "performance_.log". Stages are listed twice, once in each event's ToString and again
            // below.
            using (StreamWriter sw = new StreamWriter(Path.Combine(Global.LogFolder, "performance_" + suffix + ".log"), false))
            {
                foreach (string id in runs.Keys)
                {
                    sw.WriteLine(String.Format("token \"{0}\": {1}", id, runs[id]));
                    foreach (PerformanceCheckPoint entry in runs[id].checkpoints)
                    {
                        string stage_successful_as_text = entry.IsStageSuccessful() ? "stage successful" : "stage failed";
                        double time = entry.GetTime();
                        sw.Write("\t" + "stage " + entry.stage_name + ", ");
                        sw.Write(stage_successful_as_text + ", ");
                        sw.Write(String.Format("time in stage {0}ms", time));
                        if (entry.information.Count > 0)
                        {
                            sw.WriteLine(", stage information:");
                            foreach (var item in entry.information)
                            {
                                sw.WriteLine("\t\t" + item.Key + ": " + item.Value);
                            }
                        }
                        else
                        {
                            sw.WriteLine("");
                        }
                    }
                    sw.WriteLine("");
                }
            }
        }

        /// <summary>
        /// Same content as the file output but with no line breaks between stages or runs.
        /// </summary>
        public string Formatted()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string id in runs.Keys)
            {
                sb.Append(String.Format("token \"{0}\": {1}", id, runs[id]));
                foreach (PerformanceCheckPoint entry in runs[id].checkpoints)
                {
                    string stage_successful_as_text = entry.IsStageSuccessful() ? "stage successful" : "stage failed";
                    double time = entry.GetTime();
                    sb.Append("\t" + "stage " + entry.stage_name + ", ");
                    sb.Append(stage_successful_as_text + ", ");
                    sb.Append(String.Format("time in stage {0}ms", time));
                    if (entry.information.Count > 0)
                    {
                        sb.Append(", stage information:");
                        foreach (var item in entry.information)
                        {
                            sb.Append("\t\t" + item.Key + ": " + item.Value);
                        }
                    }
                    else
                    {
                        sb.Append("");
                    }
                }
                sb.Append("");
            }
            return sb.ToString();
        }

        /* /-- LOG ---- */
    }

    // A "checkpoint" is in short a "bookmark" or a "landmark" on where to start measuring execution time
    public class PerformanceCheckPoint
    {
        private Stopwatch stopwatch;
        /// <summary>
        /// Values are stored as given; callers supply JSON or plain text.
        /// </summary>
        public Dictionary<string, string> information;        //instance for all kinds of collection of different pieces of string information, for example, how many runs something was ran, or where to download sth. from. WriteToFile() writes them in-line after the time and stage of the performance measure

        public string stage_name;

        /// <summary>
        /// Stays 0 and unsuccessful until StopPerformanceMeasure runs, so open stages read as 0 ms.
        /// </summary>
        private double time_in_stage;
        private bool successful_call;

        public PerformanceCheckPoint(string stage_name)
        {
            this.stage_name = stage_name;
            information = new Dictionary<string, string>();
            stopwatch = new Stopwatch();
        }

        // Returns the time the process took
        public double GetTime()
        {
            return time_in_stage;
        }

        // Returns whether it was successful
        public bool IsStageSuccessful()
        {
            return successful_call;
        }

        // Starts measuring
        public void StartPerformanceMeasure()
        {
            stopwatch.Start();
        }

        // Stops and records it
        public void StopPerformanceMeasure(bool successful_termination)
        {
            // Elapsed accumulates across Start/Stop pairs, so restarting the same checkpoint would
            // add to its earlier time.
            stopwatch.Stop();
            time_in_stage = stopwatch.Elapsed.TotalMilliseconds;
            successful_call = successful_termination;
        }
    }
}
