CREATE TABLE Zamestnanci (
    vID INT,
    vZkratka NVARCHAR(20),
    vJmeno NVARCHAR(100),
    vConstID NVARCHAR(20)
)
GO
CREATE PROCEDURE PROC_Insert @cmd NVARCHAR(MAX)
AS
EXEC (@cmd)
GO
