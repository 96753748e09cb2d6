/*
 * Reads the saved pack statistics for an optional user id from the local stat file and returns
 * them as Result. Prepare always passes. A missing file or empty content gives an empty array
 * instead of null.
 */
using System.Collections;
using System.IO;
using Assets.scripts.Kernel.Persistence;
using Assets.scripts.Kernel.Stats;
using Assets.scripts.Kernel.Tasks;
using Newtonsoft.Json;

public class LoadLocalStatistikTask : LocalTask<PackStatistic[]>
{
    private readonly int? _userId;

    public LoadLocalStatistikTask(int? userId)
    {
        _userId = userId;
    }

    protected override bool Prepare()
    {
        return true;
    }

    protected override IEnumerator Do()
    {
        SignalStart();

        if (!File.Exists(LocalRepositoryPath.GetStatDataFilePathByUserId(_userId)))
        {
            Result = new PackStatistic[0];
        }
        else
        {
            var json =
                File.ReadAllText(
                    LocalRepositoryPath.GetStatDataFilePathByUserId(_userId));

            // Yielding the text only hands control back once between reading and parsing; the file
            // has already been read in full.
            yield return json;

            if (string.IsNullOrEmpty(json))
            {
                Result = new PackStatistic[0];
            }
            else
            {
                var stats = JsonConvert.DeserializeObject<PackStatistic[]>(json);
                Result = stats;
            }
        }


        SignalEnd();
    }
}
