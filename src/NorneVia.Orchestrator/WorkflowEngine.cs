/*
 * Runs the confirmed plan of a stored task run, one enabled step at a time in ascending Order, and
 * saves the run through the store after every state change so progress is visible while it runs.
 * Each step's capability is found by its type among the injected capabilities, and its result is
 * copied into an execution record created before the first step starts. A human approval step ends
 * the call early in WaitingForApproval, and a later call resumes by skipping records that are
 * already finished. When the loop ends, the run becomes Completed, or Failed if any record failed;
 * cancellation gives Cancelled and any other exception gives Faulted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using NorneVia.Core;
using NorneVia.Domain;

namespace NorneVia.Orchestrator
{
    /// <summary>
    /// Executes confirmed workflows step by step.
    /// Updates TaskRun state and persists progress via ITaskRunStore.
    /// </summary>
    public sealed class WorkflowEngine : IWorkflowEngine
    {
        private readonly ITaskRunStore _store;
        private readonly IEnumerable<ICapability> _capabilities;
        private readonly ILogger<WorkflowEngine> _logger;

        public WorkflowEngine(
            ITaskRunStore store,
            IEnumerable<ICapability> capabilities,
            ILogger<WorkflowEngine> logger)
        {
            _store        = store;
            _capabilities = capabilities;
            _logger       = logger;
        }

        public async Task RunAsync(Guid taskRunId, CancellationToken ct = default)
        {
            // An unknown id throws before anything is saved, so no state is changed.
            var run = await _store.GetAsync(taskRunId, ct)
                      ?? throw new InvalidOperationException($"TaskRun {taskRunId} not found");

            if (run.Plan is null || !run.Plan.IsConfirmed)
                throw new InvalidOperationException("Plan must be confirmed before execution");

            run.State     = RunState.Running;
            // Only the first call sets StartedAt, so a run resumed after approval keeps its
            // original start time.
            run.StartedAt ??= DateTimeOffset.UtcNow;
            await _store.SaveAsync(run, ct);

            // Capabilities are keyed by Type, so two registrations with the same type make
            // ToDictionary throw; that happens outside the try below, so the exception reaches the
            // caller directly.
            var capMap = _capabilities.ToDictionary(c => c.Type);

            // Build ordered list of steps – pre-create execution records so
            // the UI shows 'Pending' immediately
            var enabledSteps = run.Plan.Steps
                .Where(s => s.IsEnabled)
                .OrderBy(s => s.Order)
                .ToList();

            // Because a record is added only when none exists for the step id, repeated calls
            // never duplicate records, and the First lookup in the main loop always finds one.
            foreach (var step in enabledSteps)
            {
                // Only add if not already present (e.g. re-run after approval)
                if (!run.Executions.Any(e => e.PlannedCapabilityId == step.Id))
                {
                    run.Executions.Add(new CapabilityExecution
                    {
                        PlannedCapabilityId = step.Id,
                        Type                = step.Type,
                        Label               = step.Label,
                        Status              = ExecutionStatus.Pending
                    });
                }
            }
            await _store.SaveAsync(run, ct);

            try
            {
                foreach (var step in enabledSteps)
                {
                    // Cancellation is checked only between steps; a running capability sees the
                    // token only through its own ExecuteAsync call.
                    ct.ThrowIfCancellationRequested();

                    var placeholder = run.Executions.First(e => e.PlannedCapabilityId == step.Id);

                    // Skip steps that already finished
                    if (placeholder.Status is ExecutionStatus.Completed
                                           or ExecutionStatus.Failed
                                           or ExecutionStatus.Skipped)
                        continue;

                    // ── Human approval gate ───────────────────────────────────
                    if (step.Type == CapabilityType.HumanApproval)
                    {
                        placeholder.Status   = ExecutionStatus.WaitingForConfirmation;
                        placeholder.StartedAt ??= DateTimeOffset.UtcNow;
                        // The method returns here and leaves the run in WaitingForApproval. The
                        // skip check above only passes Completed, Failed or Skipped. This
                        // placeholder must therefore be moved to one of those states before
                        // RunAsync is called again, or the run pauses at this gate a second time.
                        run.State            = RunState.WaitingForApproval;
                        await _store.SaveAsync(run, ct);
                        // Workflow pauses here.
                        return;
                    }

                    // A step with no capability becomes Skipped, not Failed, so it does not count
                    // toward the final Failed state.
                    if (!capMap.TryGetValue(step.Type, out var capability))
                    {
                        _logger.LogWarning(
                            "No capability registered for {Type}, skipping step {Label}",
                            step.Type, step.Label);

                        placeholder.Status        = ExecutionStatus.Skipped;
                        placeholder.StatusMessage = "No capability registered";
                        await _store.SaveAsync(run, ct);

                        continue;
                    }

                    _logger.LogInformation(
                        "Executing step {Order}: {Label} ({Type})",
                        step.Order, step.Label, step.Type);

                    var stepSw = Stopwatch.StartNew();

                    // Mark as Running
                    placeholder.Status    = ExecutionStatus.Running;
                    // Unlike the run's StartedAt, this timestamp is overwritten every time the
                    // step is started.
                    placeholder.StartedAt = DateTimeOffset.UtcNow;
                    await _store.SaveAsync(run, ct);

                    CapabilityExecution result;
                    try
                    {
                        // ExecuteAsync returns a separate execution object, and only the fields
                        // copied below reach the stored record. An OperationCanceledException
                        // thrown inside it is caught by the handler below and recorded as a failed
                        // step, not as a cancelled run.
                        result = await capability.ExecuteAsync(step, run, ct);
                        _logger.LogDebug(
                            "WorkflowEngine: Schritt {Label} beendet mit Status {Status} ({Ms} ms)",
                            step.Label, result.Status, stepSw.ElapsedMilliseconds);
                    }
                    catch (Exception ex)
                    {
                        result = new CapabilityExecution
                        {
                            PlannedCapabilityId = step.Id,
                            Type                = step.Type,
                            Label               = step.Label,
                            Status              = ExecutionStatus.Failed,
                            ErrorMessage        = ex.Message,
                            CompletedAt         = DateTimeOffset.UtcNow
                        };
                        _logger.LogError(ex, "Step {Label} failed", step.Label);
                    }

                    // Update the existing placeholder in-place (no Replace)
                    placeholder.Status        = result.Status;
                    placeholder.StatusMessage = result.StatusMessage;
                    placeholder.Output        = result.Output;
                    placeholder.ErrorMessage  = result.ErrorMessage;
                    placeholder.UsedAgentName = result.UsedAgentName;
                    placeholder.InputTokens   = result.InputTokens;
                    placeholder.OutputTokens  = result.OutputTokens;
                    // If the capability leaves CompletedAt unset, the time of copying is used, so
                    // every finished record has a completion time.
                    placeholder.CompletedAt   = result.CompletedAt ?? DateTimeOffset.UtcNow;

                    // Clearing first means a re-executed step ends with only the new result's
                    // artifacts, not a mix with older ones.
                    placeholder.Artifacts.Clear();
                    placeholder.Artifacts.AddRange(result.Artifacts);

                    await _store.SaveAsync(run, ct);

                    if (placeholder.Status == ExecutionStatus.Failed)
                    {
                        // Continue with remaining steps instead of stopping the entire run.
                        // The run will be marked as failed at the end if any steps failed.
                        _logger.LogWarning(
                            "Step {Label} failed, continuing with remaining steps: {Error}",
                            step.Label, placeholder.ErrorMessage);
                    }
                }

                // Collect failed steps for details
                var failedSteps = run.Executions
                    .Where(e => e.Status == ExecutionStatus.Failed)
                    .Select(e => $"'{e.Label}': {e.ErrorMessage}")
                    .ToList();

                if (failedSteps.Count > 0)
                {
                    run.State        = RunState.Failed;
                    run.ErrorMessage = $"{failedSteps.Count} Schritt(e) fehlgeschlagen: {string.Join("; ", failedSteps)}";
                }
                else
                {
                    run.State = RunState.Completed;
                }
                run.CompletedAt  = DateTimeOffset.UtcNow;
                await _store.SaveAsync(run, ct);
            }
            catch (OperationCanceledException)
            {
                run.State       = RunState.Cancelled;
                run.CompletedAt = DateTimeOffset.UtcNow;
                // The token passed in is already cancelled here, so saving with it would throw
                // instead of persisting the Cancelled state; None lets the save complete before
                // the rethrow.
                await _store.SaveAsync(run, CancellationToken.None);
                throw;
            }
            catch (Exception ex)
            {
                // Faulted marks an unexpected error in the engine or store, unlike Failed, which
                // comes from step results. The exception is logged and not rethrown, so the caller
                // sees a normal return.
                run.State        = RunState.Faulted;
                run.ErrorMessage = ex.Message;
                run.CompletedAt  = DateTimeOffset.UtcNow;
                // This save uses the original token, so if it is cancelled or the store fails
                // again, that exception leaves the method before the log line below.
                await _store.SaveAsync(run, ct);
                _logger.LogError(ex, "Workflow {RunId} failed", taskRunId);
            }
        }
    }
}
