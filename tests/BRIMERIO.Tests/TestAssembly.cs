// Each started program configures NLog and LiteDB's mapper process-wide: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
