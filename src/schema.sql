-- The reader's tables. Load into the reader's database: mysql DATABASE < schema.sql
CREATE TABLE IF NOT EXISTS sr_users_hub (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  hub_name VARCHAR(100) NOT NULL
) CHARACTER SET utf8mb4;

CREATE TABLE IF NOT EXISTS story_topic (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  name VARCHAR(255) NOT NULL,
  broadcastName VARCHAR(255),
  hubID INT NULL,
  sourceID INT
) CHARACTER SET utf8mb4;

CREATE TABLE IF NOT EXISTS story (
  id INT AUTO_INCREMENT PRIMARY KEY,
  header TEXT,
  storyText TEXT,
  topicID INT NOT NULL,
  datafeedChar VARCHAR(255),
  priority INT,
  output TINYINT,
  sourceID INT
) CHARACTER SET utf8mb4;

-- Written by BLSoft.SourceTracking.
CREATE TABLE IF NOT EXISTS source (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  name VARCHAR(255) NOT NULL,
  shortName VARCHAR(50),
  type VARCHAR(50) NOT NULL,
  url VARCHAR(255),
  description TEXT
) CHARACTER SET utf8mb4;

-- Written by BLSoft.AgentStatus: the current state of each module on each machine.
CREATE TABLE IF NOT EXISTS agent_status (
  moduleName VARCHAR(100) NOT NULL,
  machine VARCHAR(100) NOT NULL,
  ok TINYINT NOT NULL,
  message TEXT,
  heartbeatInterval INT,
  updated DATETIME NOT NULL,
  PRIMARY KEY (moduleName, machine)
) CHARACTER SET utf8mb4;
